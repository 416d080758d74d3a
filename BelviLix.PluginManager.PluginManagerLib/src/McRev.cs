/*
 * Reads the installed version for a given mcrevVersionYear and revitVersionYear from the machine
 * registry. It returns the same four-character code McAca produces, or an empty string when the
 * key or both values are missing. The two arguments only choose the registry subkey; the value
 * lookup and formatting follow the same steps as McAca.GetVersion.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace BelviLix.PluginManager.PluginManagerLib
{
	public class McRev
	{
		//Read version number from registry
		//If valid number return it
		//If version is given as release candidate e.g 2013UR1RC
		//If version is give as development version e.g. 2013UR1DEV

		public static string GetVersion(string mcrevVersionYear, string revitVersionYear)
		{
            string formattedVersion = string.Empty;
			string key = string.Empty;
		    // mcrevVersionYear must be numeric: Convert.ToInt32 throws FormatException otherwise,
		    // and returns 0 for null, which selects the shorter key form.
		    int i = Convert.ToInt32(mcrevVersionYear);
            // Values above 2013 address a subkey named from mcrevVersionYear, then _r, then
            // revitVersionYear. Lower values use mcrevVersionYear alone and ignore
            // revitVersionYear.
            if (i > 2013)
            {
                key = @"SOFTWARE\Welvidor Oy\BelviLix-RS\" + mcrevVersionYear + "_r" + revitVersionYear + "\\";
            }
            else
            {
                key = @"SOFTWARE\Welvidor Oy\BelviLix-RS\" + mcrevVersionYear;
            }
			RegistryKey localMachineKey = Registry.LocalMachine;
		    RegistryKey subKey = localMachineKey.OpenSubKey(key);
		    if (subKey != null)
		    {
                // A non-empty CurrentVersionNumber wins and is returned upper-cased without
                // further checks.
                string regVersion = subKey.GetValue("CurrentVersionNumber")?.ToString().ToUpper();

		        if (string.IsNullOrEmpty(regVersion))
		        {
                    regVersion = subKey.GetValue("CurrentVersion")?.ToString().ToUpper();
                    if (!string.IsNullOrEmpty(regVersion))
                    {
                        int realYear = 0;
                        if (int.TryParse(regVersion.Substring(0, 4), out realYear))
                        {
                            int versionNumber = 0;
                            int subVersionNumber = 0;

                            // 1234UR5DEV yields update number 5 from the first digit run after UR;
                            // 1234.6.7, which has no UR, yields 6 from the second dotted part.
                            if (regVersion.Contains("UR"))
                            {
                                int indexOfPatch = regVersion.IndexOf("UR") + 2;
                                Match match = Regex.Match(regVersion.Substring(indexOfPatch), @"[0-9]+");
                                versionNumber = match != null && match.Success && (match.Groups.Count > 0 || !string.IsNullOrEmpty(match.Value)) ? int.Parse(match.Value) : 0;
                            }
                            else if (regVersion.Contains("."))
                            {
                                Match match = Regex.Match(regVersion, @"[0-9]*(\.[0-9]+)*");
                                string[] versions = match.Value.Split('.');
                                if (versions.Length >= 2)
                                {
                                    int.TryParse(versions[1], out versionNumber);
                                }
                                if (versions.Length >= 3)
                                {
                                    int.TryParse(versions[2], out subVersionNumber);
                                }
                            }
                            // Keeps the last two digits of the leading number, appends the number
                            // and pads with zeros: 34 and 5 give 3450.
                            formattedVersion = realYear.ToString();
                            if (formattedVersion.Length > 2)
                            {
                                formattedVersion = formattedVersion.Substring(formattedVersion.Length - 2);
                            }
                            formattedVersion = formattedVersion + versionNumber;
                            formattedVersion = formattedVersion + new string('0', 4 - formattedVersion.Length);
                        }
                    }
                }
                else
		        {
		            formattedVersion = regVersion;
		        }
		    }
		    return formattedVersion;
		}
	}
}
