/*
 * Gives device plugins the same import path as air handling units: a .mde zip is extracted into
 * the application temp folder, entries that would land outside it are skipped, and the last XML
 * entry is converted into a DeviceProject. Import returns null when the dialog returns false, and
 * throws when no device is found. InstallProduct queues an Insert statistic after each successful
 * install.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using BelviLix.Plugins.Models.Device;
using Action = JalvoTor.Action;

namespace BelviLix.Plugins
{
    public abstract class DevicePluginApplication : BasePluginApplication
    {
        public abstract DeviceProject CommandInsertDevice(ref bool validateSystems, CustomerData customerData);
        public DevicePluginApplication(string pluginName,
            string loggingConfigurationFile) :
            base(pluginName, loggingConfigurationFile)
        {

        }

        public virtual DeviceProject CommandImportDevice(CustomerData customerData, List<Type> knownTypes)
        {
            DeviceProject project = null;
            OpenFileDialog openFileDlg = new OpenFileDialog()
            {
                Filter = @"BelviLix Device File (*.mde)|*.mde"
            };

            bool? result = openFileDlg.ShowDialog();

            if (result == false)
            {
                return null;
            }

            var tempPath = Utils.GetApplicationTempPath(customerData.ApplicationName);
            var xmlPath = string.Empty;

            // All selected files share one temp folder and overwrite each other's entries; xmlPath
            // keeps the last .xml entry seen.
            foreach (var importFilename in openFileDlg.FileNames)
            {
                if (File.Exists(importFilename))
                {
                    using (ZipArchive archiveFile = ZipFile.Open(importFilename, ZipArchiveMode.Read))
                        foreach (ZipArchiveEntry entry in archiveFile.Entries)
                        {
                            var entryPath = GetExtractionPath(tempPath, entry.FullName);
                            if (entryPath == null)
                            {
                                continue;
                            }

                            if (entry.FullName.EndsWith(".xml",
                                StringComparison.OrdinalIgnoreCase))
                            {
                                xmlPath = entryPath;
                            }

                            entry.ExtractToFile(entryPath, true);
                        }
                }
            }

            project = DeviceProject.ConvertXmlToProject(xmlPath, null, knownTypes, customerData);

            if (project == null || project.Devices == null || project.Devices.Count == 0)
            {
                throw new Exception("Selected file didn't contain any device.");
            }

            return project;
        }

        /// <summary>
        /// Returns null when entryName resolves outside basePath; the appended separator stops a
        /// sibling folder that shares the root's prefix from passing.
        /// </summary>
        private static string GetExtractionPath(string basePath, string entryName)
        {
            var root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }

            var target = Path.GetFullPath(Path.Combine(root, entryName));
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? target : null;
        }

        public bool InstallProduct(PluginDevice product)
        {
            var result = product.Install();

            if (result)
            {
                // Every successful install is recorded as an Insert, with no check of any update
                // action.
                AddStatistics(
                    Action.Insert,
                    product.ProductCode,
                    product.ProductCode,
                    product.GetPlatform(),
                    product.GetPlatformVersion());
            }

            return result;
        }
    }
}
