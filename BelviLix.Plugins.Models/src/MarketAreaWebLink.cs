/*
 * XML attributes pairing a market area with its web link URL.
 */
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models
{
    public class MarketAreaWebLink
    {
        [XmlAttribute("area")]
        public string MarketArea { get; set; }

        [XmlAttribute("url")]
        public string WebLink { get; set; }
    }
}
