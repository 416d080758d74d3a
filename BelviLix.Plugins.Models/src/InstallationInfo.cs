using System;
using System.IO;
using System.Reflection;

namespace BelviLix.Plugins
{
    /// <summary>
    /// Where the plug-in is installed and its version: the folder and version of the plug-in's
    /// assemblies.
    /// </summary>
    public class InstallationInfo
    {
        private static readonly InstallationInfo instance = new InstallationInfo();

        private readonly Assembly assembly = typeof(InstallationInfo).Assembly;

        public static InstallationInfo GetInstance()
        {
            return instance;
        }

        public Version GetApplicationVersion()
        {
            return assembly.GetName().Version;
        }

        public string GetInstallationDirectory()
        {
            return Path.GetDirectoryName(assembly.Location);
        }
    }
}
