/*
 * XML attributes pairing a market area with a product code value.
 */
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models
{
    public class ProductCode
    {
        [XmlAttribute("area")]
        public string Area { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
