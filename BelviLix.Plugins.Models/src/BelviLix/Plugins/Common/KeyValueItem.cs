using System.Xml.Serialization;

namespace BelviLix.Plugins.Common
{
    /// <summary>
    /// One additional parameter of a product: a key and its value.
    /// </summary>
    public class KeyValueItem
    {
        [XmlAttribute("key")]
        public string Key { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
