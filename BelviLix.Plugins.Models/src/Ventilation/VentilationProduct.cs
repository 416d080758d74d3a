/*
 * Ventilation product record built on DBCommon, adding air device dimension data under
 * air_device_dim_data.
 */
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    public class VentilationProduct : DBCommon
    {
        [XmlElement("air_device_dim_data")]
        public AirDeviceDimData AirDeviceDimData { get; set; }
    }
}
