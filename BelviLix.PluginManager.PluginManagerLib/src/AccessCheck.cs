/*
 * Demands code-access file permissions on a path, either full access or write only; Demand throws
 * a SecurityException when the permission is not granted.
 */
using System.Security.Permissions;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class AccessCheck
    {
		public static void CheckAllAccess(string path)
		{
			FileIOPermission check = new FileIOPermission(FileIOPermissionAccess.AllAccess, path);
			check.Demand();
		}

		public static void CheckWriteAccess(string path)
		{
			FileIOPermission check = new FileIOPermission(FileIOPermissionAccess.Write, path);
			check.Demand();
		}
	}
}
