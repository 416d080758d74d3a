/*
 * Loads a Qmodel stream into a C3dGeometry with the given parameter values, then lists that
 * model's connection ports wrapped as ConnectionPort.
 */
using Qdraw;
using System.Collections.Generic;
using System.IO;

namespace BelviLix.Plugins.QPD
{
	public class QmodelService
	{
        private readonly C3dGeometry geometry;
		public QmodelService (ref MemoryStream qmodelStream, string parameters)
		{
			geometry = new C3dGeometry ();
			geometry.setQModel (ref qmodelStream);
			geometry.useOriginalPictureOrigin ();
			geometry.setQmodelParameterSetValues (parameters);
		}

		public List<ConnectionPort> GetConnectionPorts ()
		{
			var ret = new List<ConnectionPort> ();
            CQmdConnectionPort[] ports = new CQmdConnectionPort[10];
            geometry.getConnectionPorts(ref ports);
			// Every element left in the array after the call gets its own wrapper, so the list is
			// as long as that array.
			foreach (var p in ports) {
				ret.Add (new ConnectionPort (p));
			}
			return ret;
		}

	}

}
