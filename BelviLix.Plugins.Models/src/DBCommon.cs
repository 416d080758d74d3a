/*
 * Base for product records read and written by XmlSerializer: id, class, per-area product codes,
 * manufacturer, market areas, web links, an encoded geometry model and localized descriptions.
 * XmlIgnore properties carry runtime state, such as sizing mode, a temp file name, an in-memory
 * stream and a device type, that never goes to or comes from XML. The helpers find the product
 * code whose area is "ALL".
 */
using System.Collections.Generic;
using System.IO;
using BelviLix.Plugins.Common;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models
{
    public class DBCommon
    {
        [XmlIgnore]
        public bool? DatabaseExistent { get; set; }

        /// <summary>
        /// Unique product ID
        /// </summary>
        [XmlElement("id")]
        public string ID { get; set; }

        /// <summary>
        /// Product class
        /// </summary>
        [XmlElement("class")]
        public string Class { get; set; }

        /// <summary>
        /// Maps to &lt;product_codes&gt;&lt;product_code area=".."
        /// value=".."/&gt;&lt;/product_codes&gt; through the attributes on ProductCode.
        /// </summary>
        [XmlArray("product_codes")]
        [XmlArrayItem(ElementName = "product_code")]
        public List<ProductCode> ProductCodes { get; set; }

        /// <summary>
        /// Product manufacturer
        /// </summary>
        [XmlElement("manufacturer")]
        public string Manufacturer { get; set; }

        [XmlElement("market_areas")]
        public string MarketAreas { get; set; }

        [XmlArray("web_links")]
        [XmlArrayItem(ElementName = "web_link")]
        public List<MarketAreaWebLink> WebLinks { get; set; }

        #region geometry model

        /// <summary>
        /// Additional loose geometry model identifier
        /// </summary>
        [XmlElement("geometry_model_id")]
        public string GeometryModelID { get; set; }

        /// <summary>
        /// Loose geometry model
        /// </summary>
        [XmlElement("geometry_model")]
        public string GeometryModel64bitEncoded { get; set; }

        #endregion

        [XmlArray("descriptions")]
        [XmlArrayItem(ElementName = "description")]
        public List<ProductDescription> Descriptions { get; set; }



        [XmlIgnore]
        public short SizingMode { get; set; }

        [XmlIgnore]
        public string QpdTempFileName { get; set; }

        /// <summary>
        /// Runtime only; nothing in this class creates or disposes the stream.
        /// </summary>
        [XmlIgnore]
        public MemoryStream QpdMemoryStream { get; set; }

        [XmlIgnore]
        public string InstallationDefinition { get; set; }

        [XmlIgnore]
        public string DeviceType { get; set; }

        [XmlIgnore]
        public string PartClassName { get; set; }

        #region functions

        /// <summary>
        /// Gives the index of the first code whose Area equals "ALL" under the current culture,
        /// ignoring case, so "all" also matches; returns -1 when there is none. ProductCodes, and
        /// each Area checked before a match, must be non-null.
        /// </summary>
        public int GetAirDeviceProductCodeAllIndex()
        {
            return ProductCodes.FindIndex(productCode => productCode.Area.Equals("ALL", System.StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Returns empty when there is no ALL code. For example, codes [FI:123, ALL:456] give index
        /// 1 and the result "456".
        /// </summary>
        public string GetAirDeviceProductCodeAll()
        {
            int allAreaIndex = GetAirDeviceProductCodeAllIndex();
            if (allAreaIndex < 0 || allAreaIndex >= ProductCodes.Count)
            {
                return string.Empty;
            }

            return ProductCodes[allAreaIndex].Value;
        }

        #endregion
    }
}
