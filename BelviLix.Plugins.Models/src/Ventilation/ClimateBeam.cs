/*
 * AirDevice that adds cooling and heating dimension data for IHeatingCoolingDevice, read from the
 * cn_dim_data and hn_dim_data elements under the XML root climate_beam.
 */
using BelviLix.Plugins.Models.Piping;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    [XmlInclude(typeof(AirDevice))]
    [XmlInclude(typeof(ClimateBeam))]
    [XmlRoot("climate_beam")]
    public class ClimateBeam : AirDevice, IHeatingCoolingDevice
    {
        #region IHeatingCoolingDevice
        [XmlElement("cn_dim_data")]
        public HeatingCoolingDimData CoolingDeviceDimData { get; set; }

        [XmlElement("hn_dim_data")]
        public HeatingCoolingDimData HeatingDeviceDimData { get; set; }
        #endregion
    }
}
