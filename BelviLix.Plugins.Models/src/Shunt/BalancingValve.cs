/*
 * Models a balancing valve by its Kv and turns a flow in l/s into a pressure drop; the lower bound
 * uses the full Kv, the upper bound 95% of it.
 */
using System;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Shunt
{
    public class BalancingValve
    {
        [XmlElement("kv")] public double KV { get; set; }
        [XmlIgnore] public double KvForMaxDp { get { return 0.95 * KV; } }
        [XmlIgnore] public double KvForMinDp { get { return 1 * KV; } }

        public double CalcMinPressureDropWithKv(double flowLs)
        {
            double pressureDrop = 0;
            if (KvForMinDp > 0)
            {
                // Example: 0.5 l/s through Kv 2.5 gives (36*0.5/2.5)^2 = 51.84, while the max
                // variant with Kv 2.375 gives about 57.44; a zero or negative Kv leaves the drop
                // at 0.
                pressureDrop = Math.Pow((36.0 * flowLs / KvForMinDp), 2);
            }
            pressureDrop = Math.Max(pressureDrop, 0);
            return pressureDrop;
        }
        public double CalcMaxPressureDropWithKv(double flowLs)
        {
            double pressureDrop = 0;
            if (KvForMaxDp > 0)
            {
                pressureDrop = Math.Pow((36.0 * flowLs / KvForMaxDp), 2);
            }
            pressureDrop = Math.Max(pressureDrop, 0);
            return pressureDrop;
        }
    }
}
