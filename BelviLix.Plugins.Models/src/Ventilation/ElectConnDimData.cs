/*
 * Electrical connection data of an air device variant: phases, voltage, power, current and cos
 * phi, each read from its XML element.
 */
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    public class ElectConnDimData
    {
        /// <summary>
        /// Runtime only, never read from or written to XML.
        /// </summary>
        [XmlIgnore]
        public short ConnId { get; set; }

        [XmlElement("phases")]
        public short Phases { get; set; }

        [XmlElement("voltage")]
        public float Voltage { get; set; }

        [XmlElement("power")]
        public float Power { get; set; }

        [XmlElement("current")]
        public float Current { get; set; }

        [XmlElement("cos_phi")]
        public float CosPhi { get; set; }
    }
}
