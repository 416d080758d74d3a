/*
 * Groups air devices and an optional roof inlet under the XML root roof_cowl. The remaining
 * properties hold runtime values, such as height level, airflows, user codes and system IDs, that
 * are kept out of XML. The flags report whether the list holds an exhaust or an outdoor class
 * device and whether an inlet is present.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    [XmlInclude(typeof(AirDevice))]
    [XmlInclude(typeof(RoofInlet))]
    [XmlRoot("roof_cowl")]
    public class AirDevicePackage
    {
        [XmlArray("air_devices")]
        [XmlArrayItem(ElementName = "air_device")]
        public List<AirDevice> Devices { get; set; }

        [XmlElement("roof_inlet")]
        public RoofInlet Inlet { get; set; }

        [XmlIgnore]
        public int HeightLevel { get; set; }

        [XmlIgnore]
        public double ExhaustAirflow { get; set; }

        [XmlIgnore]
        public double OutdoorAirflow { get; set; }

        [XmlIgnore]
        public string UserCode { get; set; } = string.Empty;

        [XmlIgnore]
        public string InletUserCode { get; set; } = string.Empty;

        [XmlIgnore]
        public string ExhaustSystemID { get; set; } = string.Empty;

        [XmlIgnore]
        public string OutdoorSystemID { get; set; } = string.Empty;

        /// <summary>
        /// Uses an exact, case-sensitive class match; Devices must be non-null when this is read.
        /// </summary>
        [XmlIgnore]
        public bool IncludesExhaustDevice
        {
            get
            {
                return Devices.Exists(device => device.Class == "dExhaustType");
            }
        }

        [XmlIgnore]
        public bool IncludesOutdoorDevice
        {
            get
            {
                return Devices.Exists(device => device.Class == "dOutdoorType");
            }
        }

        [XmlIgnore]
        public bool IncludesRoofInlet
        {
            get
            {
                return this.Inlet != null;
            }
        }
    }
}
