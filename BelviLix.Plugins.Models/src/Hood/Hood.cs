/*
 * XML model of a hood under the root element "hood". Only the product code and the module list are
 * read from or written to XML; every other property is XmlIgnore and is set by code. The
 * constructor fills in the part class names from the constants and sets numeric sizes and system
 * ids to zero. HoodModules is not created here, so it stays null unless XML or a caller sets it.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Hood
{
    [XmlRootAttribute("hood")]
    public class Hood
    {
        /// <summary>
        /// Defaults for ExtractPartClassName and SupplyPartClassName. Those have private setters,
        /// so the constructor is the only place that sets them.
        /// </summary>
        public const string ExtractTypeClassName = "dExtractType";
        public const string SupplyTypeClassName = "dSupplyType";

        public Hood()
        {
            ExtractPartClassName = ExtractTypeClassName;
            SupplyPartClassName = SupplyTypeClassName;
            ExtractSystemId = 0;
            SupplySystemId = 0;
            WidthWithExtensions = 0;
            WidthWithoutExtensions = 0;
            Depth = 0;
            Height = 0;
        }

        /// <summary>
        /// Written as a "hood_modules" element with one "hood_module" child per entry.
        /// </summary>
        [XmlArray("hood_modules"), XmlArrayItem(typeof(HoodModule), ElementName = "hood_module")]
        public List<HoodModule> HoodModules { get; set; }

        [XmlElementAttribute("product_code")]
        public string ProductCode { get; set; }

        [XmlIgnore]
        public string UserCode { get; set; }

        [XmlIgnore]
        public string Description { get; set; }

        [XmlIgnore]
        public int TopOffset { get; set; }

        [XmlIgnore]
        public int BottomOffset { get; set; }

        [XmlIgnore]
        public int SupplySystemId { get; set; }

        [XmlIgnore]
        public int ExtractSystemId { get; set; }

        [XmlIgnore]
        public string QpdFileName { get; set; }

        [XmlIgnore]
        public bool DatabaseExistent { get; set; }

        [XmlIgnore]
        public string ExtractPartClassName { get; private set; }

        [XmlIgnore]
        public string SupplyPartClassName { get; private set; }

        [XmlIgnore]
        public MemoryStream QpdMemoryStream { get; set; }

        [XmlIgnore]
        public int WidthWithExtensions { get; set; }

        [XmlIgnore]
        public int WidthWithoutExtensions { get; set; }

        [XmlIgnore]
        public int Depth { get; set; }

        [XmlIgnore]
        public int Height { get; set; }
    }
}
