using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Piping
{
    /// <summary>
    /// Used as an input when dimming heating & cooling pipes
    /// </summary>
    public class HeatingCoolingDimData
    {
        public HeatingCoolingDimData()
        {

        }

        /// <summary>
        /// Copy constructor; copies every serialized field.
        /// </summary>
        public HeatingCoolingDimData(HeatingCoolingDimData dimData)
        {
            Function = dimData.Function;
            Dn       = dimData.Dn;
            FlowMin  = dimData.FlowMin;
            FlowMax  = dimData.FlowMax;
            DpMin    = dimData.DpMin;
            DpMax    = dimData.DpMax;
        }

        /// <summary>
        /// Gets or sets the flow min.
        /// </summary>
        /// <value>The flow min.</value>
        [XmlElement("flow_min_ls")]
        public float FlowMin { get; set; }

        /// <summary>
        /// Gets or sets the flow max.
        /// </summary>
        /// <value>The flow max.</value>
        [XmlElement("flow_max_ls")]
        public float FlowMax { get; set; }

        /// <summary>
        /// Gets or sets the dp min.
        /// </summary>
        /// <value>The dp min.</value>
        [XmlElement("dp_min_pa")]
        public float DpMin { get; set; }

        /// <summary>
        /// Gets or sets the dp max.
        /// </summary>
        /// <value>The dp max.</value>
        [XmlElement("dp_max_pa")]
        public float DpMax { get; set; }

        /// <summary>
        /// Gets or sets the nominal diameter.
        /// </summary>
        /// <value>The nominal diameter.</value>
        [XmlElement("dn")]
        public short Dn { get; set; }

        /// <summary>
        /// Gets or sets the function.
        /// "cooling", "heating" or "heating and cooling"
        /// </summary>
        /// <value>The function.</value>
        [XmlElement("function")]
        public short Function { get; set; }
    }
}
