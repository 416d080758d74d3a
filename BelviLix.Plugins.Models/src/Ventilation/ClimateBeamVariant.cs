/*
 * Air device variant that adds cooling and heating dimension data, pressure-drop curves and
 * exponents for IHeatingCoolingDeviceVariant. In AirDevice.Variants it is serialized as
 * cbeam_variant. These exponents are double, while the inherited AirDpExponent is float.
 */
using BelviLix.Plugins.Models.Piping;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    public class ClimateBeamVariant : AirDeviceVariant, IHeatingCoolingDeviceVariant
    {
        #region IHeatingCoolingDeviceVariant
        [XmlElement("cn_dim_data")]
        public HeatingCoolingDimData CoolingDeviceDimData { get; set; }

        [XmlElement("hn_dim_data")]
        public HeatingCoolingDimData HeatingDeviceDimData { get; set; }

        [XmlElement("cn_dp_curve")]
        public DpCurve CoolingCurve { get; set; }

        [XmlElement("hn_dp_curve")]
        public DpCurve HeatingCurve { get; set; }

        [XmlElement("hn_dp_exp")]
        public double HeatingExponent { get; set; }

        [XmlElement("cn_dp_exp")]
        public double CoolingExponent { get; set; }
        #endregion   
    }
}
