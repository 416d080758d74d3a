/*
 * Opens the user guide of the current customer and application from
 * CommonApplicationData\Customer\ApplicationName. It reads these names from
 * CustomerData.CustomerSpecificData, which must already exist. Open resolves the path, OpenHelp
 * checks that the file exists and starts it, and any failure is rethrown as a plain Exception with
 * the original as its inner exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;

namespace BelviLix.Plugins.Models
{
    public static class HelpManager
    {
        public static void Open(string fileName)
        {
            try
            {
                // GetHelpFile runs with allowCloseMatches false, so the exact file name is used
                // and no fallback search takes place.
                OpenHelp(GetHelpFile(fileName));
            }
            catch (FileNotFoundException fnfEx)
            {
                // A missing file gets its own message; this catch must come before the general one
                // to take effect.
                throw new Exception("User guide could not be located.", fnfEx);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not open the " + CustomerData.CustomerSpecificData.ApplicationName + " user guide.", ex);
            }
        }
        private static void OpenHelp(string filePath)
        {
            if (File.Exists(filePath))
            {
                Process.Start(filePath);
            }
            else
            {
                throw new FileNotFoundException("The file " + filePath + " doesn't exist.");
            }
        }

        /// <summary>
        /// With allowCloseMatches set and the exact file missing, picks the first .pdf in the
        /// folder whose lower-cased path contains "guide" or "help". If no file matches, it keeps
        /// the original path. Directory.GetFiles throws when the folder does not exist.
        /// </summary>
        private static string GetHelpFile(string helpFileName, bool allowCloseMatches = false)
        {
            string directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + CustomerData.CustomerSpecificData.Customer + "\\" + CustomerData.CustomerSpecificData.ApplicationName + "\\";
            string helpFilePath = directoryPath + helpFileName;

            if (!allowCloseMatches)
            {
                return helpFilePath;
            }

            if (File.Exists(helpFilePath))
            {
                return helpFilePath;
            }

            string alternativeHelpFile = (from item in Directory.GetFiles(directoryPath).ToList()
                                          where item.ToLower().EndsWith(".pdf") && (item.ToLower().Contains("guide") || item.ToLower().Contains("help"))
                                          select item).FirstOrDefault();
            if (!string.IsNullOrEmpty(alternativeHelpFile))
            {
                helpFilePath = alternativeHelpFile;
            }

            return helpFilePath;
        }
    }
}
