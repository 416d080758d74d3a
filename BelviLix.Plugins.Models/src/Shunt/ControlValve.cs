/*
 * Describes a control valve: its position in the shunt, its pressure drop, and its Kvs and
 * differential-pressure ranges, with kPa views over values stored in Pa. The ShouldSerialize
 * methods use the Type inherited from Valve. XmlSerializer then writes the Kvs range only for
 * adjustable valves and the dp range only for pressure-independent ones.
 */
using System;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Shunt
{
    public class ControlValve : Valve
    {
        public enum ValvePosition
        {
            Primary = 0,
            Secondary = 1
        }

        /// <summary>
        /// Holds a ValvePosition value stored as a short; Shunt.CalculateBValveKV only acts when it
        /// is Primary.
        /// </summary>
        [XmlElement("pos")]
        public short Position { get; set; }

        [XmlElement("dp_pa")]
        public double PressureDrop_Pa { get; set; }

        [XmlElement("kvs_min")]
        public double KVSMin { get; set; }

        [XmlElement("kvs_max")]
        public double KVSMax { get; set; }

        [XmlElement("dp_min")]
        public int DPMin_Pa { get; set; }

        [XmlIgnore]
        public decimal DPMin_kPa
        {
            get { return DPMin_Pa / 1000m; }
            // decimal.ToInt32 truncates toward zero, so setting 1.2345 kPa stores 1234 Pa, and
            // reading back gives 1.234.
            set { DPMin_Pa = decimal.ToInt32(value * 1000); }
        }

        [XmlElement("dp_max")]
        public int DPMax_Pa { get; set; }

        [XmlIgnore]
        public decimal DPMax_kPa
        {
            get { return DPMax_Pa / 1000m; }
            set { DPMax_Pa = decimal.ToInt32(value * 1000); }
        }

        [XmlIgnore]
        public double PressureDrop_kPa
        {
            get { return PressureDrop_Pa / 1000.0; }
        }

        public bool ShouldSerializeDPMin_Pa()
        {
            return Type == (short)ValveType.PressureIndependent;
        }
        public bool ShouldSerializeDPMax_Pa()
        {
            return Type == (short) ValveType.PressureIndependent;
        }

        public bool ShouldSerializeKVSMin()
        {
            return Type == (short)ValveType.Adjustable;
        }
        public bool ShouldSerializeKVSMax()
        {
            return Type == (short) ValveType.Adjustable;
        }
    }
}
