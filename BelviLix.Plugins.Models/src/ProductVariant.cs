/*
 * Product record variant that adds geometry model parameters, a "selected" attribute and a list of
 * extra key-value params. The XmlInclude entries let XmlSerializer handle AirDeviceVariant and
 * ClimateBeamVariant wherever ProductVariant is declared.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.Models
{
    [XmlInclude(typeof(AirDeviceVariant))]
    [XmlInclude(typeof(ClimateBeamVariant))]
    public class ProductVariant : DBCommon
    {
        [XmlIgnore]
        public string UserCode { get; set; }

        [XmlElement("geometry_model_params")]
        public string GeometryModelParams { get; set; }

        /// <summary>
        /// AirDevice treats the value "1" as the selected variant.
        /// </summary>
        [XmlAttribute("selected")]
        public string Selected { get; set; }

        [XmlArray("additional_params")]
        [XmlArrayItem(ElementName = "param")]
        public List<KeyValueItem> AdditionalProperties { get; set; }
    }
}
