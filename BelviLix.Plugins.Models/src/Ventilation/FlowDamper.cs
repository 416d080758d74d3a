/*
 * AirDevice with nothing added, serialized under the XML root flow_damper.
 */
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    [XmlRoot("flow_damper")]
    public class FlowDamper : AirDevice
    {
    }
}
