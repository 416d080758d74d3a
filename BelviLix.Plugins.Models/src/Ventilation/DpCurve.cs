using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// A reference flow and pressure drop pair that defines a pressure drop curve.
    /// </summary>
    public class DpCurve
    {
        /// <summary>
        /// Reference airflow (l/s), when calculating reference pressure drop
        /// </summary>
        [XmlElement("flow_ref_ls")]
        public float FlowRef { get; set; }

        /// <summary>
        /// Reference pressure drop (Pa)
        /// </summary>
        [XmlElement("dp_ref_pa")]
        public float DpRef { get; set; }
    }
}
