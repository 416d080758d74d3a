namespace BrivoLin.Utils {
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    public static class AssemblyUtils {
        /// <returns>Path to the assembly='s directory WITHOUT \\ at the end</returns>
        public static string GetAssemblyDirectory(Assembly assembly = null) {
            assembly = assembly ?? Assembly.GetCallingAssembly();
            // CodeBase is a file URI; its path is escaped, for example a space comes back as %20
            // until UnescapeDataString.
            var b = new UriBuilder(assembly.CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(b.Path));
        }

        public static Version GetVersion(Assembly assembly = null) {
            assembly = assembly ?? Assembly.GetCallingAssembly();
            return assembly.GetName().Version;
        }

        public static string GetVersionStr(Assembly assembly = null) {
            assembly = assembly ?? Assembly.GetCallingAssembly();
            return GetVersion(assembly).ToString(3);
        }

        public static string GetApplicationTitle(Assembly assembly = null) {
            assembly = assembly ?? Assembly.GetCallingAssembly();
            var assemblyName = assembly.GetName();
            var module = assembly.ManifestModule;
            // The joined string and its length are computed and then discarded; nothing from them
            // reaches the returned title.
            var _ = string.Join("\n",
                module.FullyQualifiedName,
                module.Name,
                module.ScopeName,
                module.Assembly.GetName().Name,
                module.Assembly.GetName().FullName,
                module.Assembly.FullName).Length;
            return assemblyName.Name + " " + assemblyName.Version.ToString(3);
        }

        /// <summary>
        /// The given path should be absolute or relative to /bin/ dir.
        /// </summary>
        /// <returns>A full path to the assembly, because by some reason
        /// ApplicationDomain.CurrentDomain.BaseDirectory returns a strange path</returns>
        public static string EnsureFullPath(string path) {
            // A relative path is resolved against this utility assembly's directory, because
            // GetFullPath is called without an assembly.
            return (Path.IsPathRooted(path)) ? path : GetFullPath(path);
        }

        public static string GetFullPath(string subpath, Assembly assembly = null) {
            return Path.GetFullPath(Path.Combine(GetAssemblyDirectory(assembly), subpath));
        }

        /// <summary>
        /// Check whether a DLL is loaded by its file name or path name. To check a dll by its file name
        /// <paramref name="file"/> must be a file name without path. To check a dll by its full path,
        /// the <paramref name="file"/> should contain a full path or a relative path to a file.
        /// If a relative path is given, the current assemblies directory is used as the base directory.
        /// </summary>
        /// <param name="file">File name or absolute path to a DLL file.</param>
        /// <returns>Returns true if dll is loaded by its file name or an absolute path. Otherwise, returns false.</returns>
        public static bool IsModuleLoaded(string file) {
            // Empty input is rejected with ArgumentNullException as well as null.
            if (string.IsNullOrEmpty(file)) {
                throw new ArgumentNullException(nameof(file), @"Parameter is null or empty!");
            }

            var fullPath = EnsureFullPath(file);
            var fileName = Path.GetFileName(fullPath);

            var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            // if the file name contains path separators, it is considered absolute path
            if (file.Contains(@"\")) {
                // The file must exist and an assembly's Location must equal the full path exactly,
                // including letter case.
                return File.Exists(fullPath) && assemblies.Exists(a => a.Location == fullPath);
            }

            //case sensitive file names
            return assemblies.Exists(a => a.GetName().Name == fileName
                || (!a.IsDynamic && Path.GetFileName(a.Location) == fileName));
        }
    }
}
