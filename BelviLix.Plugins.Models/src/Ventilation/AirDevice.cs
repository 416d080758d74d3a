/*
 * Air device product read from XML together with its variants; the variant whose Selected
 * attribute is "1" is the one the helpers read and change. Each helper looks the index up again
 * through GetSelectedVariantIndex, so a selected variant must exist; with none, index -1 makes the
 * list indexer throw ArgumentOutOfRangeException. The class also builds random user codes and
 * parses the collar length from the selected variant's geometry parameters.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    [XmlInclude(typeof(AirDevice))]
    [XmlInclude(typeof(ClimateBeam))]
    [XmlRoot("air_device")]
    public class AirDevice : VentilationProduct
    {
        public AirDevice()
        {
            Variants = new List<AirDeviceVariant>();
            VariantSizeIndex = 0;
            InstallationDefinition = "WB";
            GeometryModel64bitEncoded = String.Empty;
        }

        /// <summary>
        /// variants of the air device
        /// </summary>
        [XmlArray("variants")]
        [XmlArrayItem(typeof(AirDeviceVariant), ElementName = "variant")]
        [XmlArrayItem(typeof(ClimateBeamVariant), ElementName = "cbeam_variant")]
        public List<AirDeviceVariant> Variants { get; set; }

        /// <summary>
        /// Runtime only, never read from or written to XML, and starts at 0.
        /// </summary>
        [XmlIgnore]
        public uint VariantSizeIndex { get; set; }

        #region functions

        /// <summary>
        /// Returns the first variant whose Selected is exactly "1", or -1 when there is none.
        /// </summary>
        public int GetSelectedVariantIndex()
        {
            return Variants.FindIndex(variant => variant.Selected == "1");
        }

        public string GetSelectedVariantUserCode()
        {
            return Variants[GetSelectedVariantIndex()].UserCode;
        }

        public int GetSelectedVariantProductCodeAllIndex()
        {
            // Compares "ALL" case-sensitively, unlike DBCommon, so "all" is not found; the
            // resulting -1 makes GetSelectedVariantProductCodeAll throw.
            return Variants[GetSelectedVariantIndex()].ProductCodes.FindIndex(prodCode => prodCode.Area == "ALL");
        }

        public string GetSelectedVariantProductCodeAll()
        {
            return Variants[GetSelectedVariantIndex()].ProductCodes[GetSelectedVariantProductCodeAllIndex()].Value;
        }

        public string GetSelectedVariantId()
        {
            return Variants[GetSelectedVariantIndex()].ID;
        }

        public void SetSelectedVariantId(string id)
        {
            Variants[GetSelectedVariantIndex()].ID = id;
        }

        /// <summary>
        /// Cuts the base to at most 5 characters and appends the first 5 hex characters of a new
        /// GUID. For example, "AirDevice" becomes "AirDe" plus five characters such as "3f2a9", and
        /// the default "AirD" gives 9 characters in all.
        /// </summary>
        public string CreateRandomUserCode(string baseValue = "AirD")
        {
            if (baseValue.Length > 5)
            {
                baseValue = baseValue.Substring(0, 5);
            }

            return baseValue + Guid.NewGuid().ToString().Substring(0, 5);
        }

        /// <summary>
        /// Takes the text between "CL=" and the next ";" in GeometryModelParams. For
        /// "W=600;CL=45;H=300", start is 9, end is 11, the text is "45" and the result is 45.
        /// Non-numeric or negative text gives 0, and so does any exception, such as no selected
        /// variant, null params or no ";" after the value.
        /// </summary>
        public uint GetCollarLengthFromQmodelParams()
        {
            uint collarLenght = 0;
            try
            {
                string qmodelParams = Variants[GetSelectedVariantIndex()].GeometryModelParams;
                int startIndex = qmodelParams.IndexOf("CL=", System.StringComparison.InvariantCulture) + "CL=".Length;
                int endIndex = qmodelParams.IndexOf(";", startIndex, System.StringComparison.InvariantCulture);

                if (!uint.TryParse(qmodelParams.Substring(startIndex, endIndex - startIndex), out collarLenght))
                {
                    collarLenght = 0;
                };

                return collarLenght;
            }
            catch (Exception)
            {
                return collarLenght;
            }
        }
        #endregion functions
    }
}
