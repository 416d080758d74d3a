using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// Pressure curve reference values for one adjustment setting.
    /// </summary>
    public class ADpCurve
    {
        /// <summary>
        /// Adjustment for nominal airflow (q)
        /// </summary>
        [XmlElement("a")]
        public float Adjustment { get; set; }

        /// <summary>
        /// Reference airflow (q), when calculating k and n factors
        /// </summary>
        [XmlElement("flow_ref_ls")]
        public float FlowRef { get; set; }

        /// <summary>
        /// Reference pressure drop (qdp), when calculating qdpt
        /// </summary>
        [XmlElement("dp_ref_pa")]
        public float DpRef { get; set; }
    }
}
