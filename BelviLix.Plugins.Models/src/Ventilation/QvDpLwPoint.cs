using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// A sound data point at a given flow and pressure drop. Each band level is a byte from 0 to
    /// 255.
    /// </summary>
    public class QvDpLwPoint
    {
        [XmlElement("flow_ls")]
        public float Flow { get; set; }

        [XmlElement("dp_pa")]
        public float Dp { get; set; }

        /// <summary>
        /// noise in octave bands
        /// </summary>
        [XmlElement("lw63")]
        public byte Lw63 { get; set; }

        /// <summary>
        /// noise in octave bands
        /// </summary>
        [XmlElement("lw125")]
        public byte Lw125 { get; set; }

        /// <summary>
        /// noise in octave bands
        /// </summary>
        [XmlElement("lw250")]
        public byte Lw250 { get; set; }

        /// <summary>
        /// noise in octave bands
        /// </summary>
        [XmlElement("lw500")]
        public byte Lw500 { get; set; }

        /// <summary>
        /// noise in octave bands
        /// </summary>
        [XmlElement("lw1000")]
        public byte Lw1000 { get; set; }

        /// <summary>
        /// noise in octave bands
        /// </summary>
        [XmlElement("lw2000")]
        public byte Lw2000 { get; set; }

        /// <summary>
        /// noise in octave bands
        /// </summary>
        [XmlElement("lw4000")]
        public byte Lw4000 { get; set; }

        /// <summary>
        /// noise in octave bands
        /// </summary>
        [XmlElement("lw8000")]
        public byte Lw8000 { get; set; }
    }
}
