/*
 * Secondary side of a shunt: adds its own pressure drop, stored in Pa under dp_pa, with a kPa
 * view.
 */
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Shunt
{
    public class SecondaryCircuit : PipeCircuitData
    {
        [XmlElement("dp_pa")] public double PressureDrop_pa { get; set; }
        [XmlIgnore] public double PressureDrop_kPa { get { return PressureDrop_pa / 1000; } set { PressureDrop_pa = value * 1000; } }
    }
}
