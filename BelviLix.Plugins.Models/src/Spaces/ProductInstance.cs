/*
 * Models products placed in a space. The base instance holds an id, family and variant ids,
 * direction, normal and position points, a deleted flag and extra key-value parameters. One
 * subclass adds air flow and pressure drop, and another adds cooling and heating power on top of
 * that. Operation and CanExecuteOperation exist only in memory. Compare decides whether two
 * instances are the same product at the same place.
 */
using BelviLix.Plugins.Common;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Spaces
{
    /// <summary>
    /// Element names carry the units: air flow in l/s and pressure drop in Pa.
    /// </summary>
    public class AirDeviceInstance : ProductInstance
    {
        [XmlElement("airflow_ls")]
        public double AirFlow { get; set; }

        [XmlElement("dp_pa")]
        public double PressureDrop { get; set; }

    }

    /// <summary>
    /// Power values are written in W, per their element names.
    /// </summary>
    public class ClimateBeamInstance : AirDeviceInstance
    {
        [XmlElement("c_power_w")]
        public double CoolingPower { get; set; }

        [XmlElement("h_power_w")]
        public double HeatingPower { get; set; }
    }

    public class ProductInstance
    {
        public enum OperationType { None, Insert, Update, Delete }

        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlElement("pid")]
        public string FamilyId { get; set; }

        [XmlElement("vid")]
        public string VariantId { get; set; }

        [XmlElement("direction")]
        public Point3D Direction { get; set; }

        [XmlElement("normal")]
        public Point3D Normal { get; set; }

        [XmlElement("position")]
        public Point3D Position { get; set; }

        [XmlElement("deleted")]
        public bool Deleted { get; set; }

        [XmlIgnore]
        public string SystemId { get; set; }

        // This property is not saved or loaded from files.
        [XmlIgnore]
        public OperationType Operation { get; set; }

        // This property is not saved or loaded from files.
        [XmlIgnore]
        public bool CanExecuteOperation { get; set; }

        [XmlArray("additional_params")]
        [XmlArrayItem(ElementName = "param")]
        public List<KeyValueItem> AdditionalProperties { get; set; }

        /// <summary>
        /// Family and variant ids must match exactly, while direction, normal and position go
        /// through IsApproximatelyEqualPoints from the common library, so small coordinate noise
        /// still counts as equal. Id, Deleted and AdditionalProperties are not compared, and
        /// instance must not be null.
        /// </summary>
        public bool Compare(ProductInstance instance)
        {
            if (FamilyId != instance.FamilyId || VariantId != instance.VariantId) { return false; }
            if ( ! Direction.IsApproximatelyEqualPoints(instance.Direction)) { return false; }
            if ( ! Normal.IsApproximatelyEqualPoints(instance.Normal)) { return false; }
            if ( ! Position.IsApproximatelyEqualPoints(instance.Position)) { return false; }
            return true;
        }
    }
}
