/*
 * Roof inlet product built on DBCommon: a product variant plus separate exhaust and outdoor
 * connection lists.
 */
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using BelviLix.Plugins.Common;

namespace BelviLix.Plugins.Models.Ventilation
{
    public class RoofInlet : DBCommon
    {
        [XmlElement("variant")]
        public ProductVariant Variant { get; set; }

        [XmlArray("exhaust_connections")]
        [XmlArrayItem(ElementName = "connection", Type = typeof(NConnection))]
        public System.Collections.Generic.List<NConnection> ExhaustConnections { get; set; }

        /// <summary>
        /// Uses the same connection item name as the exhaust list; only the enclosing array element
        /// tells the two apart.
        /// </summary>
        [XmlArray("outdoor_connections")]
        [XmlArrayItem(ElementName = "connection", Type = typeof(NConnection))]
        public System.Collections.Generic.List<NConnection> OutdoorConnections { get; set; }
    }
}
