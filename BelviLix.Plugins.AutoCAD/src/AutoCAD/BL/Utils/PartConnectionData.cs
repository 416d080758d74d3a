/*
 * Holds plain settable data for a part's connection: a position, direction and normal vectors, a
 * shape id and integer sizes.
 */
using System.Windows.Media.Media3D;

namespace BelviLix.Plugins.AutoCAD.BL.Utils
{
    public class PartConnectionData
    {
        public Point3D Position { get; set; }

        public Vector3D Direction { get; set; }

        public Vector3D Normal { get; set; }

        public int ShapeId { get; set; }

        public int Diameter { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }
    }
}
