/*
 * Runs an external updater executable for a plugin, once per instance. A constructor stores the
 * executable path, platform and plugin name, and looks up the plugin GUID in the registry through
 * one of three lookups. Check then validates those values, starts the process with them as
 * arguments, blocks until it exits and returns its exit code. The updatesChecked flag makes later
 * calls to Check on the same instance return 0 without starting anything.
 */
namespace BelviLix.Plugins
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using Microsoft.Win32;

    public class Updater
    {
        /// <summary>
        /// Set only after a process has run to exit; failed precondition checks leave it false, so
        /// Check can be retried.
        /// </summary>
        private bool updatesChecked;
        private string platform;
        private string pluginName;
        private string pluginGuid;
        private string executable;

        public Updater(string executable, string platform, string pluginName, string pluginsRegistrySubKey, bool revit = false)
        {
            this.executable = executable;
            this.platform = platform;
            this.pluginName = pluginName;

            // When revit is true, the GUID comes from a fixed plugin key under HKEY_LOCAL_MACHINE;
            // otherwise it comes from a per-version key of another host application.
            if (revit)
            {
                this.pluginGuid = GetPluginGuidForRevit(pluginsRegistrySubKey);
            }
            else
            {
                this.pluginGuid = GetPluginGuid(pluginsRegistrySubKey);
            }
        }


        /// <summary>
        /// Updater constractor for custom registry sub keys to fetch registration communication range.
        /// </summary>
        /// <param name="executable"></param>
        /// <param name="platform"></param>
        /// <param name="pluginName"></param>
        /// <param name="registrySubKey">without Welvidor Oy / Software\\!</param>
        /// <param name="registryValue">"Communication"</param>
        public Updater(string executable, string platform, string pluginName, string registrySubKey, string registryValue)
        {
            this.executable = executable;
            this.platform = platform;
            this.pluginName = pluginName;
            this.pluginGuid = GetPluginGuid(registrySubKey, registryValue);
        }

        /// <summary>
        /// Return codes are 0 if already run, -1 for an empty platform, -2 for an empty plugin
        /// name, -3 for an empty GUID and -4 if the executable is missing. Otherwise it returns the
        /// updater's own exit code, which may also be 0.
        /// </summary>
        public int Check(bool ignoreUnistallDataFromWinReg = false)
        {

            if (updatesChecked == true)
            {
                return 0;
            }

            if (string.IsNullOrEmpty(this.platform))
            {
                return -1;
            }

            if (string.IsNullOrEmpty(this.pluginName))
            {
                return -2;
            }

            if (string.IsNullOrEmpty(this.pluginGuid))
            {
                return -3;
            }

            if (File.Exists(executable) == false)
            {
                return -4;
            }


            Process process;

            // The default form quotes only the plugin name: platform P, name My Plugin and GUID G
            // become P "My Plugin" G. The other form quotes every value and appends two empty
            // arguments and "yes", six arguments in all.
            if( !ignoreUnistallDataFromWinReg)
            {
                process = Process.Start(executable, EscapeArgument(this.platform) + " \"" + EscapeArgument(this.pluginName) + "\" " + EscapeArgument(this.pluginGuid));
            }
            else
            {
                process = Process.Start(executable, " \"" + EscapeArgument(this.platform) + "\" \"" + EscapeArgument(this.pluginName) + "\" \"" + EscapeArgument(this.pluginGuid) 
                    +  "\" \"" + string.Empty  + "\" \"" + string.Empty +  "\" \"yes\"" );
            }
            // Blocks the calling thread until the updater exits.
            process.WaitForExit();
            updatesChecked = true;
            return process.ExitCode;
        }

        /// <summary>
        /// Backslash-escapes embedded double quotes so a quoted value cannot end its argument
        /// early; a null value throws.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            return value.Replace("\"", "\\\"");
        }


        /// <summary>
        /// Reads the host's current version name from HKEY_CURRENT_USER, then a second CurVer value
        /// under that version. It combines both into a path under HKEY_LOCAL_MACHINE and returns
        /// that key's CurrentGuid value. A missing key gives string.Empty, while a missing value
        /// gives null from GetValue; Check treats both as no GUID.
        /// </summary>
        private string GetPluginGuid(string pluginsRegistrySubKey)
        {
            RegistryKey pluginsKey = null;
            string keyName = @"Software\Autodesk\AutoCAD";

            RegistryKey acadKey = Registry.CurrentUser.OpenSubKey(keyName);

            if (acadKey != null)
            {
                string curVer = (string)acadKey.GetValue("CurVer");
                RegistryKey curVerKey = acadKey.OpenSubKey(curVer);

                if (curVerKey != null)
                {
                    string curLocale = (string)curVerKey.GetValue("CurVer");
                    pluginsKey = Registry.LocalMachine.OpenSubKey(keyName + "\\" + curVer + "\\" + curLocale + "\\Applications\\" + pluginsRegistrySubKey);
                    if (pluginsKey != null)
                    {
                        return (string)pluginsKey.GetValue("CurrentGuid");
                    }
                }
            }

            return string.Empty;
        }

        private string GetPluginGuidForRevit(string pluginsRegistrySubKey)
        {
            string keyName = @"Software\Welvidor Oy\Plugins\ForRevit";

            RegistryKey acadKey = Registry.LocalMachine.OpenSubKey(keyName);

            if (acadKey != null)
            {
                RegistryKey pluginKey = acadKey.OpenSubKey(pluginsRegistrySubKey);

                if (pluginKey != null)
                {
                    return (string)pluginKey.GetValue("CurrentGuid");
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// registrySubKey is appended to a fixed vendor prefix under HKEY_LOCAL_MACHINE, and
        /// registryValue names the value that is read.
        /// </summary>
        private string GetPluginGuid(string registrySubKey, string registryValue)
        {
            string keyName = @"Software\Welvidor Oy\" + registrySubKey;

            RegistryKey acadKey = Registry.LocalMachine.OpenSubKey(keyName);

            if (acadKey != null)
            {
                return (string)acadKey.GetValue(registryValue);
            }

            return string.Empty;
        }


    }
}
