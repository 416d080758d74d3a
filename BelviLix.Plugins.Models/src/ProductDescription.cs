/*
 * XML attributes pairing a language with the product description text.
 */
using System.Xml;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models
{
    public class ProductDescription
    {
        [XmlAttribute("lang")]
        public string Language { get; set; }

        [XmlAttribute("value")]
        public string Description { get; set; }
    }
}
