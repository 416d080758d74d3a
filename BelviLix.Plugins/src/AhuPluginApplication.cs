/*
 * Drives the import, validation and update of air handling units for a plugin, and leaves the
 * dialogs and component mapping to derived classes through abstract and virtual members. An import
 * opens a .mah zip, extracts its entries into the application temp folder and converts the
 * extracted XML into an AhuProject. An update pairs the units in projectIn with those in
 * projectOut and copies static data and connection systems between each pair. It then either
 * updates the components automatically or passes the result to OpenUpdateDialog. Installs and
 * updates are queued as telemetry through BasePluginApplication, according to each unit's
 * UpdateAction.
 */
using JalvoTor;
using Microsoft.Win32;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using BelviLix.Plugins.Common;
using Action = JalvoTor.Action;

namespace BelviLix.Plugins
{
    public abstract class AhuPluginApplication: BasePluginApplication
    {
        /// <summary>
        /// Derived plugins supply the insert, view and update dialogs; in the two-unit update,
        /// OpenUpdateDialog's bool result decides whether the paired units are linked to each
        /// other.
        /// </summary>
        public abstract AhuProject CommandInsertAhu(ref bool validateSystems, CustomerData customerData);
        public abstract void CommandViewAhu(CustomerData customerData);
        public abstract bool OpenUpdateDialog(List<PluginAhu> originalAhus, AhuProject projectOut, CustomerData customerData);

        public AhuPluginApplication(
            string pluginName,
            string loggingConfigurationFile) : base(pluginName, loggingConfigurationFile)
        {
        }

        /// <summary>
        /// Virtual so a plugin can take units from another source; the default reads a .mah
        /// archive.
        /// </summary>
        public virtual AhuProject CommandImportAhu(CustomerData customerData, List<Type> knownTypes)
        {
            return ReadMahFile(customerData, knownTypes);
        }

        /// <summary>
        /// Returns null only when the dialog returns false; otherwise it throws unless the
        /// extracted XML yields at least one unit.
        /// </summary>
        public AhuProject ReadMahFile(CustomerData customerData, List<Type> knownTypes)
        {
            AhuProject project = null;
            OpenFileDialog openFileDlg = new OpenFileDialog()
            {
                Filter = @"BelviLix Ahu File (*.mah)|*.mah"
            };

            bool? result = openFileDlg.ShowDialog();

            if (result == false)
            {
                return null;
            }

            var tempPath = Utils.GetApplicationTempPath(customerData.ApplicationName);
            var xmlPath = string.Empty;

            // Every selected file is extracted into the same temp folder with overwrite, so a
            // same-named entry in a later file replaces an earlier one, and xmlPath ends up at the
            // last .xml entry seen across all files.
            foreach (var importFilename in openFileDlg.FileNames)
            {
                if (File.Exists(importFilename))
                {
                    using (ZipArchive archiveFile = ZipFile.Open(importFilename, ZipArchiveMode.Read))
                        foreach (ZipArchiveEntry entry in archiveFile.Entries)
                        {
                            // Entries whose resolved path would fall outside the temp folder come
                            // back null and are skipped, so nothing is written outside it.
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

            project = AhuProject.ConvertXmlToProject(xmlPath, null, knownTypes, customerData);

            if (project == null || project.Ahus == null || project.Ahus.Count == 0)
            {
                throw new Exception("Selected file didn't contain any air handling unit.");
            }

            return project;
        }

        /// <summary>
        /// Resolves an entry name under basePath and returns null if the result leaves it. Example:
        /// root C:\Temp\App\ with entry ..\x.xml gives C:\Temp\x.xml, which does not start with the
        /// root, so null. The separator appended first stops a sibling such as C:\Temp\AppOld from
        /// passing the prefix test. An empty basePath falls back to the current directory.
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

        /// <summary>
        /// Statistics are recorded only after a successful Install, and the kind of record is
        /// chosen from the product's UpdateAction in UpdateStatistics.
        /// </summary>
        public bool InstallProduct(PluginAhu product)
        {
            var result = product.Install();

            if (result)
            {
                UpdateStatistics(product);
            }

            return result;
        }

        /// <summary>
        /// Updates a supply and extract pair: units in projectIn are paired with units in
        /// projectOut by system type, then sent to the update dialog when either pair differs, or
        /// updated automatically when both match.
        /// </summary>
        public void CommandUpdateAhuPostTwoUnits(AhuProject projectIn, AhuProject projectOut, CustomerData customerData)
        {
            var dbAhu = projectIn.Ahus;
            var magiAhu = projectOut.Ahus;

            // Every child of every unit on both sides starts as an automatic update; later steps
            // may change individual actions.
            foreach (var magiAhuChild in magiAhu)
            {
                magiAhuChild.Childs.ForEach(child => child.UpdateAction = UpdateActions.UpdateActionAuto);
            }

            foreach (var dbAhuChild in dbAhu)
            {
                dbAhuChild.Childs.ForEach(child => child.UpdateAction = UpdateActions.UpdateActionAuto);
            }

            PluginAhu newSupplyAhu = null;
            PluginAhu newExtractAhu = null;
            PluginAhu origSupplyAhu = null;
            PluginAhu origExtractAhu = null;

            // A unit whose first connection is supply or outdoor counts as the supply side, and
            // any other unit as extract; if two units fall on the same side, the later one
            // overwrites the earlier and the other side stays null.
            foreach (var ahuInDb in projectIn.Ahus)
            {
                var foundMagiAhu = FindPairBySystemType(ahuInDb, projectOut.Ahus);
                if (ahuInDb.Connections[0].SystemType == "supply" || ahuInDb.Connections[0].SystemType == "outdoor")
                {
                    newSupplyAhu = ahuInDb;
                    origSupplyAhu = foundMagiAhu;
                }
                else
                {
                    newExtractAhu = ahuInDb;
                    origExtractAhu = foundMagiAhu;
                }
            }

            // A null here means a side had no unit or no partner in projectOut; only the child
            // actions have been changed so far.
            if (newSupplyAhu == null || newExtractAhu == null || origSupplyAhu == null || origExtractAhu == null)
            {
                MessageBox.Show($"Update operation cancelled. Existing air handling units could not be paired with the selected supply and extract units.",
                    customerData.GetApplicationNameVersion());
                return;
            }

            var originalAhus = new List<PluginAhu>();
            originalAhus.Add(newSupplyAhu);
            originalAhus.Add(newExtractAhu);

            // A mismatch in either pair sends both pairs down the dialog route, so the two units
            // are never split between routes.
            bool mapComponents = false;

            if (!origSupplyAhu.Compare(newSupplyAhu))
            {
                mapComponents = true;
            }

            if (!origExtractAhu.Compare(newExtractAhu))
            {
                mapComponents = true;
            }

            if (mapComponents)
            {
                origSupplyAhu.UpdateStaticData(newSupplyAhu);
                origExtractAhu.UpdateStaticData(newExtractAhu);

                // When CopyConnectionSystems returns true the projectIn unit is prepared as a
                // replacement; otherwise the projectOut unit is only marked for automatic update.
                if (origSupplyAhu.CopyConnectionSystems(newSupplyAhu))
                {
                    newSupplyAhu.PreReplace(origSupplyAhu);
                }
                else
                {
                    origSupplyAhu.UpdateAction = UpdateActions.UpdateActionAuto;
                }

                if (origExtractAhu.CopyConnectionSystems(newExtractAhu))
                {
                    newExtractAhu.PreReplace(origExtractAhu);
                }
                else
                {
                    origExtractAhu.UpdateAction = UpdateActions.UpdateActionAuto;
                }

                // The units are linked to each other only when the dialog returns true.
                if (OpenUpdateDialog(originalAhus, projectOut, customerData))
                {
                    origSupplyAhu.SetRelatedAhuId(origExtractAhu);
                    origExtractAhu.SetRelatedAhuId(origSupplyAhu);
                }

                return;
            }

            // Both pairs matched, so static data, data, components and connection systems are
            // copied automatically for each pair, in that order.
            origSupplyAhu.UpdateStaticData(newSupplyAhu);
            origExtractAhu.UpdateStaticData(newExtractAhu);

            newSupplyAhu.UpdateData(origSupplyAhu);
            newSupplyAhu.AutoUpdateComponents(origSupplyAhu);
            origSupplyAhu.CopyConnectionSystems(newSupplyAhu);

            newExtractAhu.UpdateData(origExtractAhu);
            newExtractAhu.AutoUpdateComponents(origExtractAhu);
            origExtractAhu.CopyConnectionSystems(newExtractAhu);

            bool success = MapComponentsToAhu(newSupplyAhu, origSupplyAhu);
            // The non-short-circuit | makes sure the extract pair is mapped even when the supply
            // pair already returned true. The base MapComponentsToAhu returns false, so without an
            // override the success message is shown.
            success = success | MapComponentsToAhu(newExtractAhu, origExtractAhu);

            if (success)
            {
                OpenUpdateDialog(originalAhus, projectOut, customerData);
                return;
            }

            MessageBox.Show($"Update successful for following air handling units: \r\n" +
                $"{newSupplyAhu.Name}\r\n" +
                $"{newExtractAhu.Name}",
                customerData.GetApplicationNameVersion());
        }

        /// <summary>
        /// Checks only the first unit: supply airflow against outdoor, and extract against exhaust,
        /// each through IsApproximatelyEqualTo with 1.0. For each failing pair the message lists
        /// the duct connections that are not plugs, with their airflow. The box is shown and false
        /// is returned when either pair fails.
        /// </summary>
        public virtual bool ValidateAhu(AhuProject project, CustomerData customerData)
        {
            bool retVal = true;
            PluginAhu ahu = project.Ahus[0];
            double supplyQv = 0.0;
            double extractQv = 0.0;
            double outdoorQv = 0.0;
            double exhaustQv = 0.0;
            string message = string.Empty;

            supplyQv = ahu.Properties.GetPropertyValue<double>("AirFlowSupply_ls");
            extractQv = ahu.Properties.GetPropertyValue<double>("AirFlowExtract_ls");
            outdoorQv = ahu.Properties.GetPropertyValue<double>("AirFlowOutdoor_ls");
            exhaustQv = ahu.Properties.GetPropertyValue<double>("AirFlowExhaust_ls");

            if (!supplyQv.IsApproximatelyEqualTo(outdoorQv, 1.0))
            {
                retVal = false;
                message += "The sum of the supply and outdoor system airflows must be the same." + System.Environment.NewLine;
                message += System.Environment.NewLine;
                var ahuSystems = ahu.GetSupplyAndOutdoorConnections().Where(c => c.ConnectionType.ToLower() == "duct" && !c.IsPlug());
                foreach (var ahuSystem in ahuSystems)
                {
                    message += $"{"System:"} {ahuSystem.Name} - {"Airflow:"} {ahuSystem.Qv_ls:F} {"l/s"}{System.Environment.NewLine}";
                }

                message += System.Environment.NewLine;
            }

            if (!extractQv.IsApproximatelyEqualTo(exhaustQv, 1.0))
            {
                retVal = false;
                message += "The sum of the extract and exhaust system airflows must be the same." + System.Environment.NewLine;
                message += System.Environment.NewLine;
                var ahuSystems = ahu.GetExhaustAndExtractConnections().Where(c => c.ConnectionType.ToLower() == "duct" && !c.IsPlug());
                foreach (var ahuSystem in ahuSystems)
                {
                    message += $"{"System:"} {ahuSystem.Name} - {"Airflow:"} {ahuSystem.Qv_ls:F} {"l/s"}{System.Environment.NewLine}";
                }

                message += System.Environment.NewLine;
            }

            // Always appended, but the message is shown only when a check failed.
            message += "The air handling unit can not be updated before the airflows are fixed.";

            if (!retVal)
            {
                MessageBox.Show(message, customerData.GetApplicationNameVersion(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            return retVal;
        }


        /// <summary>
        /// Dispatches by unit count: different counts on the two sides cancel with a message, two
        /// units on each side go to the pair update, and otherwise the first unit of each side is
        /// handled as a single unit.
        /// </summary>
        public void CommandUpdateAhuPost(AhuProject projectIn, AhuProject projectOut, CustomerData customerData)
        {
            if (projectIn.Ahus.Count < projectOut.Ahus.Count)
            {
                MessageBox.Show($"Update operation cancelled. Existing air handling unit can't be updated with unit that has separate extract and supply unit. " +
                    $"\r\n Start new insert operation instead.", customerData.GetApplicationNameVersion());
                return;
            }

            if (projectIn.Ahus.Count > projectOut.Ahus.Count)
            {
                MessageBox.Show($"Update operation cancelled. Existing air handling unit can be updated only with air handling unit that has separate extract and supply unit. " +

                    $"\r\n Start new insert operation instead.", customerData.GetApplicationNameVersion());
                return;
            }

            if (projectIn.Ahus.Count == 2)
            {
                CommandUpdateAhuPostTwoUnits(projectIn, projectOut, customerData);
                return;
            }

            var newAirHandlingUnit = projectIn.Ahus[0];
            var magiAhu = projectOut.Ahus[0];

            magiAhu.Childs.ForEach(child => child.UpdateAction = UpdateActions.UpdateActionAuto);
            newAirHandlingUnit.Childs.ForEach(child => child.UpdateAction = UpdateActions.UpdateActionAuto);

            var originalAhus = new List<PluginAhu>();
            originalAhus.Add(projectIn.Ahus[0]);

            // Matching units are updated automatically; anything else goes to the update dialog,
            // with the projectIn unit prepared as a replacement when the connection systems could
            // be copied.
            if (projectOut.Ahus.Count == 1 && magiAhu.Compare(newAirHandlingUnit))
            {
                magiAhu.UpdateStaticData(newAirHandlingUnit);
                newAirHandlingUnit.UpdateData(magiAhu);
                newAirHandlingUnit.AutoUpdateComponents(magiAhu);
                magiAhu.CopyConnectionSystems(newAirHandlingUnit);

                var success = MapComponentsToAhu(newAirHandlingUnit, magiAhu);

                if (success)
                {
                    OpenUpdateDialog(originalAhus, projectOut, customerData);
                    return;
                }

                // Records statistics for the unit and each of its children, using the UpdateAction
                // each one holds at this point.
                HandleUpdateStatistics(magiAhu);
                MessageBox.Show(
                    $"{newAirHandlingUnit.Name} succesfully updated.",
                    customerData.GetApplicationNameVersion());
            }
            else
            {
                magiAhu.UpdateStaticData(newAirHandlingUnit);
                if (magiAhu.CopyConnectionSystems(newAirHandlingUnit))
                {
                    newAirHandlingUnit.PreReplace(magiAhu);
                }
                else
                {
                    magiAhu.UpdateAction = UpdateActions.UpdateActionAuto;
                }

                OpenUpdateDialog(originalAhus, projectOut, customerData);
            }
        }

        /// <summary>
        /// Update statistics
        /// </summary>
        /// <param name="ahu">air handling unit</param>
        protected void HandleUpdateStatistics(PluginAhu ahu)
        {
            UpdateStatistics(ahu);
            foreach (var child in ahu.Childs)
            {
                UpdateStatistics(child);
            }
        }

        /// <summary>
        /// Maps Create to Insert and the replace, manual and auto update actions to their telemetry
        /// counterparts; any other UpdateAction records nothing.
        /// </summary>
        protected void UpdateStatistics(PluginAhu product)
        {
            switch (product.UpdateAction)
            {
                case UpdateActions.Create:
                    AddStatistics(
                        Action.Insert,
                        product.ProductCode,
                        product.ProductCode,
                        product.GetPlatform(),
                        product.GetPlatformVersion());
                    break;
                case UpdateActions.UpdateActionReplace:
                    AddStatistics(
                        Action.Replace_update,
                        product.ProductCode,
                        product.ProductCode,
                        product.GetPlatform(),
                        product.GetPlatformVersion());
                    break;
                case UpdateActions.UpdateActionManual:
                    AddStatistics(
                        Action.Manual_update,
                        product.ProductCode,
                        product.ProductCode,
                        product.GetPlatform(),
                        product.GetPlatformVersion());
                    break;
                case UpdateActions.UpdateActionAuto:
                    AddStatistics(
                        Action.Auto_update,
                        product.ProductCode,
                        product.ProductCode,
                        product.GetPlatform(),
                        product.GetPlatformVersion());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hook for derived plugins to map components between two units; a true result sends the
        /// caller to the update dialog instead of the success message.
        /// </summary>
        protected virtual bool MapComponentsToAhu(PluginAhu selectedAhu, PluginAhu newAhu)
        {
            return false;
        }
        /// <summary>
        /// Returns the first unit in newAhus that has any connection whose SystemType equals that
        /// of originalAhu's first connection, or null; originalAhu needs at least one connection.
        /// </summary>
        protected PluginAhu FindPairBySystemType(PluginAhu originalAhu, List<PluginAhu> newAhus)
        {
            foreach (var newAhu in newAhus)
            {
                var child = newAhu.Connections.Find(conn => conn.SystemType == originalAhu.Connections[0].SystemType);
                if (child != null) return newAhu;
            }

            return null;
        }
        /// <summary>
        /// Builds a project holding one new PluginAhu that carries the customer data.
        /// </summary>
        protected AhuProject CreateAhuProject(CustomerData customerData)
        {
            AhuProject project = new AhuProject();
            PluginAhu ahu = new PluginAhu();
            ahu.CustomerData = customerData;
            project.Ahus.Add(ahu);

            return project;
        }
    }
}
