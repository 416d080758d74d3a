/*
 * Collects every subkey below a registry key depth-first, each key followed directly by all of its
 * descendants. Keys that fail to open, or whose branch throws, are skipped silently, so the result
 * can be partial but is never null. The returned keys are left open, and disposing them falls to
 * the caller.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public static class WinRegistryKey
    {
        public static IEnumerable<RegistryKey> GetSubKeys(RegistryKey keyParentArg)
        {
            List<RegistryKey> SubKeyList = new List<RegistryKey>();
            try
            {
                if (keyParentArg.SubKeyCount > 0)
                {
                    foreach (string subkeyName in keyParentArg.GetSubKeyNames())
                    {
                        try
                        {
                            // OpenSubKey opens read-only and returns null for a key that has gone
                            // missing, which is skipped.
                            RegistryKey subkey = keyParentArg.OpenSubKey(subkeyName);
                            if (subkey != null)
                            {
                                SubKeyList.Add(subkey);
                                // The recursion always returns a list, and an exception anywhere
                                // in a branch drops only that subkey and whatever it had not yet
                                // collected.
                                IEnumerable<RegistryKey> skeyL = GetSubKeys(subkey);
                                if (skeyL != null)
                                    SubKeyList.AddRange(skeyL);
                                else { }
                            }
                        }
                        catch (Exception) { }
                    }
                }

            }
            catch (Exception) { }


            return SubKeyList;
        }

    }
}
