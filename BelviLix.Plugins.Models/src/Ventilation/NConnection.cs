/*
 * One duct connection of a product: its system type, its size as integer width and height, and a
 * connection type code. Direction, normal and position are kept in memory only, so they are unset
 * after loading.
 */
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using BelviLix.Plugins.Common;

namespace BelviLix.Plugins.Models.Ventilation
{
    public class NConnection
    {
        public MagiDefines.EWA_SystemType SystemType { get; set; }

        [XmlIgnore]
        public Vector3D Direction { get; set; }

        [XmlIgnore]
        public Vector3D Normal { get; set; }

        [XmlIgnore]
        public Point3D Position { get; set; }

        [XmlElement("Width")]
        public int Width { get; set; }

        [XmlElement("Height")]
        public int Height { get; set; }

        [XmlElement("type")]
        public int ConnectionType { get; set; }
    }
}
