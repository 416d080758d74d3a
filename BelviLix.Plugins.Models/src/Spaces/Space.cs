/*
 * One space in a project: id, name, supply and extract air flows, cooling and heating demand in W,
 * height, boundary curves and placed product instances. ProductInstances may hold the base type or
 * either subclass, each under its own element name, so the concrete type survives a save and load.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Spaces
{
    [XmlRoot("space")]
    [XmlType("space")]
    public class Space
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("supply_flow_ls")]
        public double SupplyAirFlow { get; set; }

        /// <summary>
        /// Existing files are read by this exact element name, so it must stay as written.
        /// </summary>
        [XmlElement("extract_flow_s")]
        public double ExtractAirflow { get; set; }

        [XmlElement("c_demand_w")]
        public double CoolingDemand { get; set; }

        [XmlElement("h_demand_w")]
        public double HeatingDemand { get; set; }

        [XmlElement("height")]
        public double Height { get; set; }

        /// <summary>
        /// Not serialized and typed as object, so it can hold any host value and is null after
        /// loading.
        /// </summary>
        [XmlIgnore]
        public object Level { get; set; }

        [XmlArray("curves")]
        [XmlArrayItem(ElementName = "curve")]
        public List<SpaceCurve> Curves { get; set; }

        [XmlArray("product_instances")]
        [XmlArrayItem(ElementName = "instance", Type = typeof(ProductInstance))]
        [XmlArrayItem(ElementName = "airdev_instance", Type = typeof(AirDeviceInstance))]
        [XmlArrayItem(ElementName = "cbeam_instance", Type = typeof(ClimateBeamInstance))]
        public List<ProductInstance> ProductInstances { get; set; }
    }
}
