/*
 * Builds fixed sample objects from the ventilation models and serializes them to XML strings
 * through XmlSerializeUtils. The output types match what the connection module deserializes from
 * the online page: an AirDevicePackage for roof cowls and a bare Silencer for silencers. Each
 * generator builds fresh objects on every call and shares no state with the others. A separate
 * helper returns the text of an existing XML file from disk.
 */
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using System.Collections.Generic;
using System.IO;

namespace BelviLix.Plugins.CalteRia.ConnectionModule
{
    public class TestBench
    {

        public string GenerateDummyRoofCowlXML()
        {
            //Test piece for generating roof cowl test file
            AirDevicePackage package = new AirDevicePackage();
            package.Devices = new List<AirDevice>();
            // A single outdoor-class device whose product code has '*' segments, while its
            // variant's code has 1000 in the first of those positions and an airflow of 500.
            AirDevice device = new AirDevice();
            device.Class = "dOutdoorType";
            device.ProductCodes = new List<ProductCode>();
            device.ProductCodes.Add(new ProductCode { Area = "ALL", Value = "BRDI-*-1 2" });
            AirDeviceVariant variant = new AirDeviceVariant();
            variant.ProductCodes = new List<ProductCode>();
            variant.ProductCodes.Add(new ProductCode { Area = "ALL", Value = "BRDI-1000-1 2" });
            variant.AirFlow = 500;
            // Variants is added to without being assigned here, so the AirDevice must already hold
            // a list; if it were null this line would throw NullReferenceException.
            device.Variants.Add(variant);
            package.Devices.Add(device);

            package.Inlet = new RoofInlet();
            package.Inlet.ProductCodes = new List<ProductCode>();
            package.Inlet.ProductCodes.Add(new ProductCode { Area = "ALL", Value = "BRTF-*-1-*-0-1000-3"});
            package.Inlet.Class = "dOtherComponentType";
            package.Inlet.Variant = new ProductVariant();
            package.Inlet.Variant.Class = "dOtherComponentType";
            package.Inlet.Variant.ProductCodes = new List<ProductCode>();
            package.Inlet.Variant.ProductCodes.Add(new ProductCode { Area = "ALL", Value = "BRTF-1000-1-*-0-1000-3" });


            // Serializes the package with both its device list and its roof inlet; the inlet,
            // which has the other-component class on itself and on its variant, is built
            // identically in both roof cowl samples.
            return XmlSerializeUtils.SerializeObject<AirDevicePackage>(package);
        }

        /// <summary>
        /// Combination sample: the package holds two devices in list order, exhaust first and
        /// outdoor second, followed by the same roof inlet as the single-device sample.
        /// </summary>
        public string GenerateDummyCombinationRoofCowlXML()
        {
            //Test piece for generating roof cowl test file
            AirDevicePackage package = new AirDevicePackage();
            package.Devices = new List<AirDevice>();
            AirDevice exhaustDevice = new AirDevice();
            exhaustDevice.Class = "dExhaustType";
            exhaustDevice.ProductCodes = new List<ProductCode>();
            exhaustDevice.ProductCodes.Add(new ProductCode { Area = "ALL", Value = "BRKH-*-1-0" });
            AirDeviceVariant exhaustDeviceVariant = new AirDeviceVariant();
            exhaustDeviceVariant.ProductCodes = new List<ProductCode>();
            exhaustDeviceVariant.ProductCodes.Add(new ProductCode { Area = "ALL", Value = "BRKH-1000" });
            exhaustDeviceVariant.AirFlow = 500;
            exhaustDevice.Variants.Add(exhaustDeviceVariant);
            package.Devices.Add(exhaustDevice);

            AirDevice inletDevice = new AirDevice();
            // The outdoor device repeats the exhaust device's product codes and airflow exactly,
            // so only Class tells the two list entries apart.
            inletDevice.Class = "dOutdoorType";
            inletDevice.ProductCodes = new List<ProductCode>();
            inletDevice.ProductCodes.Add(new ProductCode { Area = "ALL", Value = "BRKH-*-1-0" });
            AirDeviceVariant inletDeviceVariant = new AirDeviceVariant();
            inletDeviceVariant.ProductCodes = new List<ProductCode>();
            inletDeviceVariant.ProductCodes.Add(new ProductCode { Area = "ALL", Value = "BRKH-1000" });
            inletDeviceVariant.AirFlow = 500;
            inletDevice.Variants.Add(inletDeviceVariant);
            package.Devices.Add(inletDevice);

            package.Inlet = new RoofInlet();
            package.Inlet.ProductCodes = new List<ProductCode>();
            package.Inlet.ProductCodes.Add(new ProductCode { Area = "ALL", Value = "BRTF-*-1-*-0-1000-3" });
            package.Inlet.Class = "dOtherComponentType";
            package.Inlet.Variant = new ProductVariant();
            package.Inlet.Variant.Class = "dOtherComponentType";
            package.Inlet.Variant.ProductCodes = new List<ProductCode>();
            package.Inlet.Variant.ProductCodes.Add(new ProductCode { Area = "ALL", Value = "BRTF-1000-1-*-0-1000-3" });


            return XmlSerializeUtils.SerializeObject<AirDevicePackage>(package);
        }


        /// <summary>
        /// Serializes a Silencer on its own rather than inside a package, the type that
        /// StartInsertSilencerOperation deserializes.
        /// </summary>
        public string GenerateDummySilencerXML()
        {
            //Test piece for generating silencer test file
            Silencer silencer = new Silencer();
            // UserCode is set only in this sample, and unlike the roof cowl devices the Variants
            // list is created explicitly before its single variant is added.
            silencer.Class = "dSilencerType";
            silencer.UserCode = "CWT";
            silencer.ProductCodes = new List<ProductCode>();
            silencer.ProductCodes.Add(new ProductCode { Area = "ALL", Value = "LFIK-1-1200" });

            AirDeviceVariant variant = new AirDeviceVariant();
            variant.ProductCodes = new List<ProductCode>();
            variant.ProductCodes.Add(new ProductCode { Area = "ALL", Value = "LFIK-1-400-1700-1200-1" });
            variant.AirFlow = 500;
            silencer.Variants = new List<AirDeviceVariant>();
            silencer.Variants.Add(variant);

            return XmlSerializeUtils.SerializeObject<Silencer>(silencer);
        }

        public string readTestFileXml(string filePath)
        {
            // Reads the whole file into one string with File.ReadAllText's default encoding
            // detection; a missing file or bad path throws to the caller, since nothing here
            // catches it.
            return File.ReadAllText(filePath);
        }
    }
}
