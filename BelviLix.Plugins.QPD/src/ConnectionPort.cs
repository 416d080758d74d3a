/*
 * Wraps a Qdraw connection port and exposes its geometry as WPF Media3D values and plain numbers.
 * Each getter fills a fresh Qdraw value through a ref call on the wrapped port and converts or
 * filters it, so every read queries the port again and nothing is cached.
 */
using Qdraw;
using TorviLix;
using System.Windows.Media.Media3D;

namespace BelviLix.Plugins.QPD
{
	public class ConnectionPort
    {
        private readonly CQmdConnectionPort port;

		public ConnectionPort(CQmdConnectionPort port)
		{
			this.port = port;

		}

        public Point3D Position
        {
            get
            {
				var pos = new C3dPoint();
				port.getPosition(ref pos);
				return new Point3D(pos.x, pos.y, pos.z);
            }
        }

        public Vector3D Direction
        {
            get
            {
				var dir = new C3dVector();
				port.getDirection(ref dir);
				return new Vector3D(dir.dx, dir.dy, dir.dz);
            }
        }

        public Vector3D Normal
        {
            get
            {
				var dir = new C3dVector();
				port.getNormal(ref dir);
				return new Vector3D(dir.dx, dir.dy, dir.dz);
            }
        }

        public double Diameter
        {
            get
            {
				var size = new CConnectionSize();
				port.getConnectionSize(ref size);
				// A circular size carries its diameter in width; any other shape yields 0.
				return size.isCircular() ? size.width : 0;
            }
        }
				
        public double Height
        {
            get
            {
				var size = new CConnectionSize();
				port.getConnectionSize(ref size);
				// Height and Width read 0 for any non-rectangular shape, so a zero result alone
				// doesn't tell a zero-sized rectangle from a circular port.
				return size.isRectangular() ? size.height : 0;
            }
        }
        public double Width
        {
            get
            {
				var size = new CConnectionSize();
				port.getConnectionSize(ref size);
				return size.isRectangular() ? size.width : 0;
            }
        }
        public short Shape
        {
            get
            {
				var size = new CConnectionSize();
				port.getConnectionSize(ref size);
				// The raw shape code, returned whatever the shape is.
				return size.shape;
            }
        }

        public short ID
        {
            get
            {
				return port.connectionId();
            }
        }
	}
}
