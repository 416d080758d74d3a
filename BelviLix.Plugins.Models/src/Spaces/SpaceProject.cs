/*
 * Project root serialized as Project, holding a spaces list and a products list. Products may be
 * AirDevice or the ClimateBeam, FlowDamper and FireDamper types, each under its own element name.
 * XmlSerializer accepts them in a List<AirDevice> only if they derive from AirDevice.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.Models.Spaces
{
    [XmlRoot("Project")]
    public class SpaceProject
    {
        [XmlArray("spaces")]
        [XmlArrayItem(ElementName = "space", Type = typeof(Space))]
        public Spaces SpaceList { get; set; }

        [XmlArray("products")]
        [XmlArrayItem(ElementName = "air_device", Type = typeof(AirDevice))]
        [XmlArrayItem(ElementName = "climate_beam", Type = typeof(ClimateBeam))]
        [XmlArrayItem(ElementName = "flow_damper", Type = typeof(FlowDamper))]
        [XmlArrayItem(ElementName = "fire_damper", Type = typeof(FireDamper))]
        public List<AirDevice> AirDevices { get; set; }
    }
}
