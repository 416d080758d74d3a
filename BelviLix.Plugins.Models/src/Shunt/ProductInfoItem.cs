/*
 * One product info row, written as Item, Value and Count attributes on a row element inside
 * Shunt's product_info list.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace BelviLix.Plugins.Models.Shunt
{
    public class ProductInfoItem
    {
        [XmlAttribute("Item")]
        public string Item { get; set; }
        [XmlAttribute("Value")]
        public string Value { get; set; }
        [XmlAttribute("Count")]
        public string Count { get; set; }
    }

}
