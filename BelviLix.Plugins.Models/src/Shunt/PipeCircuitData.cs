/*
 * Base data for a pipe circuit: a flow in l/s, supply and return temperatures kept as text, and an
 * internal pressure drop stored in Pa with a kPa view. DeltaT parses the two temperatures to get
 * their absolute difference.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Shunt
{
    public class PipeCircuitData
    {
        [XmlIgnore] public string SystemId1 { get; set; }
        [XmlIgnore] public string SystemId2 { get; set; }
        [XmlElement("flow_ls")] public double Flow_ls { get; set; }
        [XmlElement("temp_sup_c"), DefaultValue("")]
        public string TempSupply { get; set; }
        [XmlElement("temp_ret_c"), DefaultValue("")]
        public string TempReturn { get; set; }
        [XmlElement("dp_internal_pa")] public double InternalPressureDrop_Pa { get; set; }
        [XmlIgnore] public double InternalPressureDrop_kPa
        {
            get { return InternalPressureDrop_Pa / 1000; }
            set { InternalPressureDrop_Pa = value * 1000; }
        }

        public double DeltaT()
        {
            double tempSupply;
            // Text that is empty or not a number, in the current culture, parses to 0, so supply
            // "60" with return "" gives 60 instead of an error.
            double.TryParse(TempSupply, out tempSupply);

            double tempReturn;
            double.TryParse(TempReturn, out tempReturn);

            return Math.Abs(tempSupply - tempReturn);
        }
    }
}
