/*
 * Primary side of a shunt: adds a driving pressure (Pa with a kPa view), a pressure requirement
 * and a flow function code, and gets its flow from the secondary circuit by heat balance.
 */
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Shunt
{
    public class PrimaryCircuit : PipeCircuitData
    {
        public enum FlowType
        {
            Constant = 1,
            Variable = 2
        }

        [XmlElement("dp_pa")] public double DrivingPressure_Pa { get; set; }
        [XmlIgnore] public double DrivingPressure_kPa { get { return DrivingPressure_Pa / 1000; } set { DrivingPressure_Pa = value * 1000; } }
        [XmlElement("pressure_req_pa")] public double PressureReq_Pa { get; set; }
        /// <summary>
        /// XmlSerializer reads this Specified member, so pressure_req_pa is written only when above
        /// 0.
        /// </summary>
        public bool PressureReq_PaSpecified
        {
            get { return PressureReq_Pa > 0; }
        }
        [XmlElement("function")] public int FlowFunction { get; set; }

        public void CalculateFlow(SecondaryCircuit secCircuit)
        {
            // Example: 0.2 l/s at secondary ΔT 10 with primary ΔT 40 gives 0.05 l/s; a primary ΔT
            // of 0 gives infinity or NaN.
            Flow_ls = secCircuit.Flow_ls * secCircuit.DeltaT() / DeltaT();
        }
    }
}
