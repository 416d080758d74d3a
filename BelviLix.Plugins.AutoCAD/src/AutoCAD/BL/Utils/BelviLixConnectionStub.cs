using System.Windows.Media.Media3D;

namespace BelviLix.Plugins.AutoCAD.BL.Utils
{
    /// <summary>
    /// One connection of a connection stub: where it is, which way it faces, and its duct size
    /// (shape 0 is round and uses Diameter, shape 1 rectangular and uses Width and Height).
    /// </summary>
    public interface IBelviLixConnectionStub
    {
        Point3D Position { get; }
        Vector3D Direction { get; }
        Vector3D Normal { get; }
        int ShapeID { get; }
        double Diameter { get; }
        double Width { get; }
        double Height { get; }
    }

    /// <summary>
    /// A connection of a product model, with the system type it belongs to.
    /// </summary>
    public class BelviLixConnectionStub : IBelviLixConnectionStub
    {
        public Point3D Position { get; set; }
        public Vector3D Direction { get; set; }
        public Vector3D Normal { get; set; }
        public int ShapeID { get; set; }
        public double Diameter { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public MagiDefines.EWA_SystemType SysType { get; set; }
    }
}
