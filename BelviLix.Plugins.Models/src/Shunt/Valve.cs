/*
 * XML model of a valve's type code and KV/KVS values, where XmlSerializer's ShouldSerialize
 * methods leave out the values that are not set.
 */
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Shunt
{
    public class Valve
    {
        public enum ValveType
        {
            ControlAndBalancing = 0,
            Adjustable = 1,
            PressureIndependent = 2,
            ControlAndBalancingXml = 3
        }

        [XmlElement("type")]
        public int Type { get; set; }
        
        [XmlElement("kv")]
        public double KV { get; set; }

        [XmlElement("kvs")]
        public double KVS { get; set; }

        public bool ShouldSerializeKV()
        {
            return (KV > 0);
        }

        public bool ShouldSerializeKVS()
        {
            // KVS is omitted for pressure-independent valves and whenever it is not positive; for
            // example, Type 2 with KVS 4 writes no kvs element.
            return (Type != (int)ValveType.PressureIndependent && KVS > 0);
        }
    }
}
