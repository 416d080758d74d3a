using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// Size and operating limits for an air device.
    /// </summary>
    public class AirDeviceDimData
    {
        public AirDeviceDimData()
        {
        }

        /// <summary>
        /// Copy constructor. Every field is a value type, so the copy shares nothing with the
        /// source.
        /// </summary>
        public AirDeviceDimData(AirDeviceDimData airDeviceDimData_)
        {
            this.Function = airDeviceDimData_.Function;
            this.D1 = airDeviceDimData_.D1;
            this.D2 = airDeviceDimData_.D2;
            this.FlowMin = airDeviceDimData_.FlowMin;
            this.FlowMax = airDeviceDimData_.FlowMax;
            this.DpMin = airDeviceDimData_.DpMin;
            this.DpMax = airDeviceDimData_.DpMax;
        }

        /// <summary>
        /// Minimal airflow (l/s).
        /// </summary>
        [XmlElement("flow_min_ls")]
        public float FlowMin { get; set; }

        /// <summary>
        /// Maximum airflow (l/s).
        /// </summary>
        [XmlElement("flow_max_ls")]
        public float FlowMax { get; set; }

        /// <summary>
        /// Minimal pressure drop (Pa).
        /// </summary>
        [XmlElement("dp_min_pa")]
        public float DpMin { get; set; }

        /// <summary>
        /// Maximum pressure drop (Pa).
        /// </summary>
        [XmlElement("dp_max_pa")]
        public float DpMax { get; set; }

        /// <summary>
        /// Diameter or width (mm).
        /// </summary>
        [XmlElement("D1")]
        public short D1 { get; set; }

        /// <summary>
        /// Height of rectangular (mm).
        /// </summary>
        [XmlElement("D2")]
        public short D2 { get; set; }

        /// <summary>
        /// Supply or exhaust
        /// </summary>
        [XmlElement("function")]
        public short Function { get; set; }
    }

    /// <summary>
    /// The values of AirDeviceDimData.Function for a device modelled with a static pressure drop,
    /// below the host's dynamic pressure drop model (3).
    /// </summary>
    public static class FunctionType
    {
        public const short Supply = 1;
        public const short Extract = 2;
    }
}
