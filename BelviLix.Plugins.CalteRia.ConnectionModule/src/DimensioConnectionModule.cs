/*
 * Opens the online Dimensio selection page in a modal DimensioView and turns the XML string that
 * the page hands back into plugin model objects. Each dialog-based Start method builds a query URL
 * on CustomerSpecificData.WebApplicationUrl from the caller's platform and versions, and for
 * silencers also the duct data. It then shows the view and deserializes DimensioOutput with
 * XmlSerializeUtils into an AirDevicePackage or a Silencer. The view sets a true dialog result
 * only when the page invokes InsertProduct. Any exception inside these methods is swallowed and
 * the caller receives null.
 */
using BelviLix.Plugins.CalteRia.ConnectionModule;
using static BelviLix.Plugins.Models.CustomerData;
using BelviLix.Plugins.Models.Ventilation;
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml.Serialization;

namespace BelviLix.Plugins.CalteRia.ConnectionModule
{
    /// <summary>
    /// Overrides three insert entry points of the base module; the two that open the view share the
    /// same show-then-deserialize sequence and differ only in URL path, mode value, extra
    /// parameters and target type.
    /// </summary>
    public class DimensioConnectionModule : BelviLix.Plugins.UI.VentilationDIMSwConnectionModule
    {
        public override AirDevice StartInsertOperation(string platform,
             Version pluginVersion, string applicationName)
        {
            // Returns a new default AirDevice without opening the view or using any of its
            // parameters.
            return new AirDevice();
        }

        public override AirDevicePackage StartAirDevicePackageInsertOperation(string platform,
                                Version pluginVersion, string applicationName, int belviLixVersion)
        {
            //all the information that you need for starting the operation with dimensio
            //is given as the method paramenters
            string output = string.Empty;

            try
            {
                StringBuilder urlBuilder = new StringBuilder(CustomerSpecificData.WebApplicationUrl);
                urlBuilder.Append("?platform=");
                urlBuilder.Append(platform);
                urlBuilder.Append("&pluginVer=");
                urlBuilder.Append(pluginVersion);
                urlBuilder.Append("&belvilixVer=");
                urlBuilder.Append(belviLixVersion);
                urlBuilder.Append("&mode=IC");

                //create the view which connects to the dimensio online service
                DimensioView dimensioView = new DimensioView(urlBuilder.ToString(), applicationName, pluginVersion.ToString());
                //check for the output
                if (dimensioView.ShowDialog() == true)
                {
                    // DimensioOutput is filled only when the page called InsertProduct, which
                    // stores its first argument and sets DialogResult to true; closing the window
                    // any other way leaves output as the empty string, which is still passed to
                    // the deserializer.
                    output = dimensioView.DimensioOutput;
                }

                //deserialize the output
                return XmlSerializeUtils.DeserializeObject<AirDevicePackage>(output);
            }
            catch (Exception)
            {
            }
            // Reached only when something in the try block threw; the exception is discarded.
            return null;
        }

        public override Silencer StartInsertSilencerOperation(string platform, Version pluginVersion, string applicationName, DuctData ductData)
        {
            //all the information that you need for starting the operation with dimensio
            //is given as the method paramenters
            try
            {
                StringBuilder urlBuilder = new StringBuilder(CustomerSpecificData.WebApplicationUrl);
                // Silencer selection uses the /silencers path with mode=IS and sends the duct's
                // airflow plus its diameter, width and height in millimetres.
                urlBuilder.Append("/silencers");
                urlBuilder.Append("?platform=");
                urlBuilder.Append(platform);
                urlBuilder.Append("&mode=IS");
                urlBuilder.Append("&pluginVer=");
                urlBuilder.Append(pluginVersion);

                urlBuilder.Append("&airflow=");
                urlBuilder.Append(ductData.AirFlow_ls);

                urlBuilder.Append("&dDiam=");
                urlBuilder.Append(ductData.Diameter_mm);

                urlBuilder.Append("&dWidth=");
                urlBuilder.Append(ductData.Width_mm);

                urlBuilder.Append("&dHeight=");
                urlBuilder.Append(ductData.Height__mm);

                // An empty Sounds_dB leaves out the sound parameter; a null one throws here and
                // ends in the outer catch, returning null.
                if (!ductData.Sounds_dB.Equals(string.Empty))
                {
                    urlBuilder.Append("&sound=");
                    string soundValues = string.Empty;
                    try
                    {
                        // Each space-separated value is parsed as a double and truncated to an
                        // int, so "45.7 50.2" becomes "45 50 ". If any value fails to parse, such
                        // as an empty piece from a double space, the exception escapes the lazy
                        // aggregation before the assignment, so soundValues stays empty and sound=
                        // is sent with no value.
                        soundValues = ductData.Sounds_dB.Split(' ').Select(s => Double.Parse(s)).
                                    Aggregate(soundValues, (current, v) => current + ((int)v).ToString() + " ");
                    }
                    catch (Exception e)
                    {
                    }
                    // TrimEnd drops the trailing space and UrlPathEncode turns the separating
                    // spaces into %20, giving sound=45%2050.
                    urlBuilder.Append(HttpUtility.UrlPathEncode(soundValues.TrimEnd()));
                }

                //create the view which connects to the dimensio online service
                DimensioView dimensioView = new DimensioView(urlBuilder.ToString(), applicationName, pluginVersion.ToString());

                string output = string.Empty;
                //check for the output
                if (dimensioView.ShowDialog() == true)
                {
                    output = dimensioView.DimensioOutput;
                }

                //deserialize the output
                return XmlSerializeUtils.DeserializeObject<Silencer>(output);
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
