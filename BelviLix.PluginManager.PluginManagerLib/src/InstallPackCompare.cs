/*
 * Decides which remote packages fit the chosen program, program version and disciplines, and sorts
 * them into lists for the caller. CheckPlugins and CheckLocalizations download a list through
 * InstallPackReader and compare each normalized package Id with the GUID-named uninstall subkeys
 * of the machine registry. They then filter by architecture, program, version and discipline
 * rules. Callers set Location, SelectedProgram, SelectedProgramVersion and Disciplines first, then
 * read the result lists. CheckPlugins rebuilds all three lists on each call; CheckLocalizations
 * rebuilds all of them except InstalledPlugins.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class InstallPackCompare
    {
        /// <summary>
        /// When null or empty, a package's program entry counts as a target if its name is one of
        /// four fixed platform names; otherwise the name must equal this value exactly.
        /// </summary>
        public string SelectedProgram { get; set; }

        /// <summary>
        /// VersionMatch parses this as major or major.minor. A missing, zero or unparseable plain
        /// major makes VersionMatch fail, so only packages with no program entries can pass.
        /// </summary>
        public string SelectedProgramVersion { get; set; }

        public Location Location { get; set; }

        /// <summary>
        /// Selected disciplines; a null value is replaced by an empty list on the first
        /// DisciplineMatch call.
        /// </summary>
        public IList<string> Disciplines { get; set; }

        public IList<InstallPack> AvailablePlugins { get; set; }

        public IList<InstallPack> UpdatedPlugins { get; set; }

        public IList<InstallPack> InstalledPlugins { get; set; }

        /// <summary>
        /// With ignoreWinReg, each compatible package goes to AvailablePlugins regardless of Id,
        /// installs or disciplines. Otherwise packages with a null Id are skipped. An installed Id
        /// goes to InstalledPlugins if compatible and discipline-matching. An uninstalled one goes
        /// to UpdatedPlugins when it replaces an installed GUID, and to AvailablePlugins otherwise.
        /// </summary>
        public void CheckPlugins(bool ignoreWinReg = false)
        {
            AvailablePlugins = new List<InstallPack>();
            UpdatedPlugins = new List<InstallPack>();
            InstalledPlugins = new List<InstallPack>();
            // The Location must define a list named plugins; if that key is missing, the
            // dictionary indexer throws KeyNotFoundException.
            string url = Location.ListURLs["plugins"];
            IList<InstallPack> remotePlugins = InstallPackReader.ReadPluginUpdates(url);
            if (ignoreWinReg)
            {
                foreach (InstallPack plugin in remotePlugins)
                {
                    if (CheckCompability(plugin))
                    {
                        AvailablePlugins.Add(plugin);
                    }
                }
                return;
            }
            IList<string> localInstalled = ReadInstalled();
            foreach (InstallPack plugin in remotePlugins)
            {
                if (plugin.Id == null) continue;
                if (!localInstalled.Contains(plugin.Id))
                {
                    if (!CheckCompability(plugin) || !DisciplineMatch(plugin.Disciplines)) continue;
                    if (plugin.Replaces == null || plugin.Replaces.Count == 0)
                    {
                        AvailablePlugins.Add(plugin);
                    }
                    else
                    {
                        // Only the first installed GUID, in Replaces order, is recorded as the one
                        // being replaced.
                        string match = CheckReplacements(localInstalled, plugin);
                        if (match != string.Empty)
                        {
                            plugin.PreviousInstallGuid = match;
                            UpdatedPlugins.Add(plugin);
                        }
                        else
                        {
                            AvailablePlugins.Add(plugin);
                        }
                    }
                }
                else if (localInstalled.Contains(plugin.Id) && CheckCompability(plugin) && DisciplineMatch(plugin.Disciplines))
                {
                    InstalledPlugins.Add(plugin);
                }
            }
        }

        /// <summary>
        /// Same classification as CheckPlugins without the ignoreWinReg branch, using the
        /// localizations list and CheckLocaleCompability, which ignores CPU architecture. Installed
        /// localizations are skipped entirely. InstalledPlugins is not reset here, so it keeps
        /// whatever an earlier CheckPlugins left.
        /// </summary>
        public void CheckLocalizations()
        {
            AvailablePlugins = new List<InstallPack>();
            UpdatedPlugins = new List<InstallPack>();
            string url = Location.ListURLs["localizations"];
            IList<InstallPack> remotePlugins = InstallPackReader.ReadPluginUpdates(url);
            IList<string> localInstalled = ReadInstalled();
            foreach (InstallPack plugin in remotePlugins)
            {
                if (plugin.Id == null) continue;
                if (localInstalled.Contains(plugin.Id)) continue;
                if (!CheckLocaleCompability(plugin) || !DisciplineMatch(plugin.Disciplines)) continue;
                if (plugin.Replaces == null || plugin.Replaces.Count == 0)
                {
                    AvailablePlugins.Add(plugin);
                }
                else
                {
                    string match = CheckReplacements(localInstalled, plugin);
                    if (match != string.Empty)
                    {
                        plugin.PreviousInstallGuid = match;
                        UpdatedPlugins.Add(plugin);
                    }
                    else
                    {
                        AvailablePlugins.Add(plugin);
                    }
                }
            }
        }

        /// <summary>
        /// Collects GUID-named uninstall entries from the machine registry. A 64-bit process also
        /// reads the Wow6432Node branch, so entries in the 32-bit registry view count as installed
        /// too.
        /// </summary>
        private IList<string> ReadInstalled()
        {
            var guidList = new List<string>();
            string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            guidList.AddRange(GetGuidSubKeyList(key));
            if (Commons.Is64BitProcess)
            {
                key = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
                guidList.AddRange(GetGuidSubKeyList(key));
            }
            return guidList;
        }

        /// <summary>
        /// Passes only when the CPU architecture fits and at least one program entry fits. A 64-bit
        /// process accepts an empty or missing architecture, 64-bit or All. A 32-bit process
        /// accepts only 32-bit or All, so a package with no architecture is rejected there.
        /// </summary>
        private bool CheckCompability(InstallPack plugin)
        {
            bool hostBitCompability = false;
            bool updateCompability = false;
            if (Commons.Is64BitProcess)
            {
                if (plugin.CpuArchitecture == null || plugin.CpuArchitecture.Equals(string.Empty))
                {
                    hostBitCompability = true;
                }
                else if (plugin.CpuArchitecture.Equals("64-bit"))
                {
                    hostBitCompability = true;
                }
                else if (plugin.CpuArchitecture.Equals("All"))
                {
                    hostBitCompability = true;
                }
            }
            else
            {
                if ("32-bit".Equals(plugin.CpuArchitecture))
                {
                    hostBitCompability = true;
                }
                if ("All".Equals(plugin.CpuArchitecture))
                {
                    hostBitCompability = true;
                }
            }
            // A package listing no programs is treated as fitting any program and version.
            if (plugin.Programs.Count > 0)
            {
                foreach (ProgramVersion version in plugin.Programs)
                {
                    bool isTargetProgram = false;
                    // For example, SelectedProgram mcrev matches only entries named mcrev, while
                    // an empty SelectedProgram accepts any of the four fixed names.
                    if (SelectedProgram == null || SelectedProgram.Equals(string.Empty))
                    {
                        if (version.ProgramName.Equals("mcaca") || version.ProgramName.Equals("mcrev") ||
                            version.ProgramName.Equals(@"AutoCAD") || version.ProgramName.Equals("Revit"))
                        {
                            isTargetProgram = true;
                        }
                    }
                    else
                    {
                        if (SelectedProgram.Equals(version.ProgramName))
                        {
                            isTargetProgram = true;
                        }
                    }

                    if (isTargetProgram && VersionMatch(version))
                    {
                        updateCompability = true;
                    }
                }
            }
            else
            {
                updateCompability = true;
            }

            return updateCompability && hostBitCompability;
        }

        /// <summary>
        /// Same program and version test as CheckCompability, without the architecture check.
        /// </summary>
        private bool CheckLocaleCompability(InstallPack localization)
        {
            bool updateCompability = false;
            if (localization.Programs.Count > 0)
            {
                foreach (ProgramVersion version in localization.Programs)
                {
                    bool isTargetProgram = false;
                    if (SelectedProgram == null || SelectedProgram.Equals(string.Empty))
                    {
                        if (version.ProgramName.Equals("mcaca") || version.ProgramName.Equals("mcrev") ||
                            version.ProgramName.Equals(@"AutoCAD") || version.ProgramName.Equals("Revit"))
                        {
                            isTargetProgram = true;
                        }
                    }
                    else
                    {
                        if (SelectedProgram.Equals(version.ProgramName))
                        {
                            isTargetProgram = true;
                        }
                    }

                    if (isTargetProgram && VersionMatch(version))
                    {
                        updateCompability = true;
                    }
                }
            }
            else
            {
                updateCompability = true;
            }

            return updateCompability;
        }

        /// <summary>
        /// Keeps uppercased subkey names that are 38 characters long and wrapped in braces. That is
        /// the same form InstallPackReader gives package Ids, so the case-sensitive Contains
        /// comparisons line up.
        /// </summary>
        private IList<string> GetGuidSubKeyList(string key)
        {
            IList<string> list = new List<string>();
            RegistryKey localMachine = Registry.LocalMachine;
            RegistryKey regKey = localMachine.OpenSubKey(key);
            foreach (string name in regKey.GetSubKeyNames())
            {
                string nameUpper = name.ToUpper();
                if (nameUpper.Length == 38 && nameUpper.StartsWith("{") && nameUpper.EndsWith("}"))
                {
                    list.Add(nameUpper);
                }
            }
            regKey.Close();
            return list;
        }

        /// <summary>
        /// Returns the first Replaces entry found among the installed GUIDs, or an empty string,
        /// which callers test as the no-match signal.
        /// </summary>
        private string CheckReplacements(IList<string> installed, InstallPack plugin)
        {
            foreach (string name in plugin.Replaces)
            {
                if (installed.Contains(name))
                {
                    return name;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// A package with disciplines matches when any one of them is selected. A package with none
        /// matches only when the selection equals the list from Utility.AllDisciplines, ignoring
        /// order. For example, selecting A, B and C against all of A, B and C matches, while
        /// selecting A and B alone does not.
        /// </summary>
        private bool DisciplineMatch(IList<string> list)
        {
            bool isMatch = false;
            if (list == null)
            {
                list = new List<string>();
            }

            if (Disciplines == null)
            {
                Disciplines = new List<string>();
            }

            if (list.Count == 0) // all disciplines update
            {
                IList<string> allDisciplines = Utility.AllDisciplines();
                if (Disciplines.OrderBy(t => t).SequenceEqual(allDisciplines.OrderBy(t => t)))
                {
                    isMatch = true;
                }
                else
                {
                    isMatch = false;
                }
            }
            else
            {
                foreach (string dis in list) // multiup
                {
                    if (Disciplines.Contains(dis))
                    {
                        isMatch = true;
                        break;
                    }
                }
            }
            return isMatch;
        }

        /// <summary>
        /// Checks SelectedProgramVersion against the entry's inclusive minimum and maximum, each
        /// given as major or major.minor. For example, selected 20.1 passes a minimum of 20.0. A
        /// maximum of 20.0 then rejects it because 0 is below 1, while a maximum of 21 keeps the
        /// match.
        /// </summary>
        private bool VersionMatch(ProgramVersion version)
        {
            bool isMatch = false;
            int targetVersionNumber = 0;
            int targetSubVersionNumber = 0;
            if (SelectedProgramVersion != null && !SelectedProgramVersion.Equals(string.Empty))
            {
                // Dotted forms go through int.Parse, so a non-numeric part throws FormatException;
                // plain forms use TryParse.
                if (SelectedProgramVersion.Contains("."))
                {
                    int indexOfDot = SelectedProgramVersion.IndexOf(".");
                    string subVersionString = SelectedProgramVersion.Substring(indexOfDot + 1);
                    string versionString = SelectedProgramVersion.Substring(0, indexOfDot);
                    targetVersionNumber = int.Parse(versionString);
                    targetSubVersionNumber = int.Parse(subVersionString);
                }
                else
                {
                    if (!int.TryParse(SelectedProgramVersion, out targetVersionNumber))
                    {
                        targetVersionNumber = 0;
                    }
                }
            }
            // Without a usable major version nothing can match, so each package with program
            // entries is rejected.
            if (targetVersionNumber == 0)
            {
                return false;
            }
            // A missing minimum accepts any version; an unparseable plain minimum leaves isMatch
            // false.
            if (version.ProgramMinVersion == null || version.ProgramMinVersion.Equals(string.Empty))
            {
                isMatch = true;
            }
            else if (version.ProgramMinVersion.Contains("."))
            {
                int indexOfDot = version.ProgramMinVersion.IndexOf(".");
                string subVersionString = version.ProgramMinVersion.Substring(indexOfDot + 1);
                string versionString = version.ProgramMinVersion.Substring(0, indexOfDot);
                int minVersionNumber = int.Parse(versionString);
                int minSubVersionNumber = int.Parse(subVersionString);


                // With the same major, the minor must be at least the minimum's; a higher major
                // passes whatever the minor, so 21.0 clears a 20.5 minimum.
                if (minVersionNumber == targetVersionNumber && minSubVersionNumber <= targetSubVersionNumber)
                {
                    isMatch = true;
                }
                else if (minVersionNumber < targetVersionNumber)
                {
                    isMatch = true;
                }
            }
            else
            {
                int minVersionNumber;
                if (int.TryParse(version.ProgramMinVersion, out minVersionNumber))
                {
                    if (minVersionNumber <= targetVersionNumber)
                    {
                        isMatch = true;
                    }
                }
            }

            // Only a null maximum skips the upper bound; an empty or unparseable plain value fails
            // TryParse and leaves isMatch unchanged.
            if (version.ProgramMaxVersion != null)
            {
                if (version.ProgramMaxVersion.Contains("."))
                {
                    int indexOfDot = version.ProgramMaxVersion.IndexOf(".");
                    string subVersionString = version.ProgramMaxVersion.Substring(indexOfDot + 1);
                    string versionString = version.ProgramMaxVersion.Substring(0, indexOfDot);
                    int maxVersionNumber = int.Parse(versionString);
                    int maxSubVersionNumber = int.Parse(subVersionString);

                    if (maxVersionNumber == targetVersionNumber && maxSubVersionNumber < targetSubVersionNumber)
                    {
                        isMatch = false;
                    }
                    else if (maxVersionNumber < targetVersionNumber)
                    {
                        isMatch = false;
                    }
                }
                else
                {
                    int maxVersionNumber;
                    if (int.TryParse(version.ProgramMaxVersion, out maxVersionNumber))
                    {
                        if (maxVersionNumber < targetVersionNumber)
                        {
                            isMatch = false;
                        }
                    }
                }
            }

            return isMatch;
        }
    }
}
