/*
 * Holds per-customer, per-application plugin settings in one process-wide instance,
 * CustomerSpecificData. The first CreateCustomerData call builds it, and later calls and other
 * types such as HelpManager reuse it. Path helpers join Customer, ApplicationName and
 * Application_CUIX_Filename with well-known Windows folders, and create the local-data and temp
 * folders when they are missing. Registry helpers read string values under HKEY_LOCAL_MACHINE and
 * fall back to a caller-supplied default or an empty string when a name, key or value is absent.
 * Temp cleanup deletes only files that IsFileLocked can open exclusively.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace BelviLix.Plugins.Models
{
    public class CustomerData
    {
        #region constructors registry names
        /// <summary>
        /// Leaves the name strings empty rather than null; URLs, arrow images, colors and
        /// CustomerSpecificData are not touched and stay null.
        /// </summary>
        public CustomerData()
        {
            ApplicationName = string.Empty;
            XRecordApplicationName = string.Empty;
            XRecordVariableName = string.Empty;
            Customer = string.Empty;
            Application_CUIX_Filename = string.Empty;
            Commands = new List<CommandData>();
            DxfConverterSettings = new DxfConverterSettings();
        }
        #endregion

        /// <summary>
        /// Used only by CreateCustomerData, which sets the XRecord names and CUIX filename after
        /// construction; this is the only path that fills in the default arrow image names.
        /// </summary>
        private CustomerData(string customer, string applicationName)
        {
            ApplicationName = applicationName;
            Customer = customer;

            Commands = new List<CommandData>();
            DxfConverterSettings = new DxfConverterSettings();

            //arrown images
            ArrowRightSupply = "arrow_right_supply.png";
            ArrowRightOutdoor = "arrow_right_outdoor.png";
            ArrowRightExtract = "arrow_right_extract.png";
            ArrowRightExhaust = "arrow_right_exhaust.png";
        }
        /// <summary>
        /// Null until CreateCustomerData runs, so readers such as HelpManager need that call first;
        /// the private setter leaves CreateCustomerData as the only place that assigns it.
        /// </summary>
        public static CustomerData CustomerSpecificData { get; private set; }
        #region properties
        public string ApplicationName { get; set; }
        public string XRecordApplicationName { get; set; }
        public string XRecordVariableName { get; set; }
        public string XMLDownloadUrl { get; set; }
        public string ApiUrl { get; set; }
        public string WebApplicationUrl { get; set; }
        public string LogOutAddress { get; set; }
        public bool ServerInvokes { get; set; }
        public string Customer { get; set; }
        public string QpdDBFilename { get; set; }
        public Guid SessionGuid { get; set; }
        public string Application_CUIX_Filename { get; set; }
        /// <summary>
        /// Application "Common" registry folder
        /// </summary>
        public string RegistryFolder { get; set; }

        public Image Logo { get; set; }

        public string ArrowRightExhaust { get; set; }
        public string ArrowRightExtract { get; set; }
        public string ArrowRightOutdoor { get; set; }
        public string ArrowRightSupply { get; set; }

        public Color? SupplySystemColor { get; set; }
        public Color? OutdoorSystemColor { get; set; }
        public Color? ExtractSystemColor { get; set; }
        public Color? ExhaustSystemColor { get; set; }

        public string PluginRegistryKey { get; set; }
        public string ConfiguratorWebAppUrlRegValue { get; set; }
        public string ConfiguratorApiUrlRegValue { get; set; }

        public List<CommandData> Commands { get; private set; }

        public DxfConverterSettings DxfConverterSettings { get; set; }

        public string QPDExcludeApplicationValue { get; set; }
        #endregion properties

        /// <summary>
        /// Passes empty XRecord names and an empty CUIX filename; if the instance already exists,
        /// these values are ignored anyway.
        /// </summary>
        public static CustomerData CreateCustomerData(string customer, string applicationName)
        {
            return CreateCustomerData(customer, applicationName, string.Empty, string.Empty, string.Empty);
        }
        /// <summary>
        /// Creates data that can be accessed after session startup
        /// </summary>
        /// <param name="customer">Customer that is using this plugin</param>
        /// <param name="applicationName">Name of the application e.g. Bitimai</param>
        /// <param name="xrecordApplicationName">The XRecord variable's application name</param>
        /// <param name="xrecordVariableName">The application's variable name stored in CAD's XRecords</param>
        /// <param name="cuixFilename">Customer and application specific ribbon filename (spa installs this)</param>
        /// <returns></returns>
        public static CustomerData CreateCustomerData(string customer, string applicationName, string xrecordApplicationName, string xrecordVariableName, string cuixFilename)
        {
            // Only the first call builds the instance, and later calls return it unchanged
            // whatever arguments they pass, so the first caller fixes customer and application for
            // the whole process.
            if (CustomerSpecificData == null)
            {
                CustomerSpecificData = new CustomerData(customer, applicationName);
                CustomerSpecificData.Application_CUIX_Filename = cuixFilename;
                CustomerSpecificData.XRecordApplicationName = xrecordApplicationName;
                CustomerSpecificData.XRecordVariableName = xrecordVariableName;
            }

            return CustomerSpecificData;
        }

        /// <summary>
        /// Tries four locations in order and returns the first that exists:
        /// CommonApplicationData\Customer\ApplicationName, CommonApplicationData\ApplicationName,
        /// ProgramFiles\ApplicationName, then the parent of the installation directory. The last
        /// candidate is returned without an existence check. Example: Customer "Cust",
        /// ApplicationName "App", file "r.cuix" gives the first candidate
        /// &lt;CommonApplicationData&gt;\Cust\App\r.cuix.
        /// </summary>
        public string GetCUIXFilePath()
        {
            string cuixFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            cuixFilePath = Path.Combine(cuixFilePath, Customer + "\\" + ApplicationName + "\\" + Application_CUIX_Filename);

            if (!File.Exists(cuixFilePath))
            {
                cuixFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                cuixFilePath = Path.Combine(cuixFilePath, ApplicationName + "\\" + Application_CUIX_Filename);

                if (!File.Exists(cuixFilePath))
                {
                    // ProgramFiles resolves to the Program Files folder that matches the bitness
                    // of the running process.
                    cuixFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    cuixFilePath = Path.Combine(cuixFilePath, ApplicationName + "\\" + Application_CUIX_Filename);

                    if (!File.Exists(cuixFilePath))
                    {
                        cuixFilePath = GetDebugModeCuixFilePath(Application_CUIX_Filename);
                    }
                }
            }

            return cuixFilePath;
        }

        /// <summary>
        /// Builds &lt;LocalApplicationData&gt;\ApplicationName and creates that folder if it is
        /// missing, then appends filename only when it is non-empty. A null or empty filename
        /// returns the folder path itself.
        /// </summary>
        public string GetApplicationLocalDataFilePath(string filename)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            sb.Append("\\");
            sb.Append(ApplicationName);

            try
            {
                if (!Directory.Exists(sb.ToString()))
                {
                    Directory.CreateDirectory(sb.ToString());
                }
            }
            catch (Exception e)
            {
                // A folder check or creation failure surfaces as ApplicationException that carries
                // only the original message.
                throw new ApplicationException(e.Message);
            }

            if (!string.IsNullOrEmpty(filename))
            {
                sb.Append("\\");
                sb.Append(filename);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns &lt;temp&gt;\ApplicationName\fileName and creates the folder on demand.
        /// Path.GetTempPath ends with a separator, so plain concatenation gives a valid folder.
        /// </summary>
        public string GetApplicationTempFilePath(string fileName)
        {
            string appTempDir = Path.GetTempPath() + ApplicationName;

            try
            {
                if (!Directory.Exists(appTempDir))
                {
                    Directory.CreateDirectory(appTempDir);
                }
            }
            catch (Exception)
            {
                // A folder that cannot be checked or created gives string.Empty instead of an
                // exception, so callers must test for an empty result.
                return string.Empty;
            }

            return appTempDir + "\\" + fileName;
        }

        /// <summary>
        /// Clears files in the temp folder and in its direct subfolders only; deeper folders are
        /// left as they are, no folder is removed, and locked files are skipped. Nothing happens
        /// when the folder does not exist.
        /// </summary>
        public void ApplicationTempFilesClear()
        {
            string tempDirectoryPath = Path.GetTempPath() + ApplicationName;

            if (Directory.Exists(tempDirectoryPath))
            {
                foreach (var subDirectory in Directory.GetDirectories(tempDirectoryPath))
                {
                    DeleteAllUnlockedFiles(subDirectory);
                }

                DeleteAllUnlockedFiles(tempDirectoryPath);
            }
        }

        /// <returns>Returns "ApplicationName Version Number</returns>
        public string GetApplicationNameVersion()
        {
            var version = InstallationInfo.GetInstance().GetApplicationVersion();
            return $"{ApplicationName} {version.Major}.{version.Minor}.{version.Build}";
        }

        /// <summary>
        /// Returns the configurator URL from the HKLM\PluginRegistryKey value named
        /// ConfiguratorWebAppUrlRegValue when that value is non-blank, else the argument. A missing
        /// key or value, a blank value, or any exception, such as a non-string value failing the
        /// cast, returns the argument unchanged.
        /// </summary>
        public string GetConfiguratorUrl(string configuratorUrl)
        {
            try
            {
                // Both names must be set; otherwise the registry is not opened at all.
                if (!string.IsNullOrWhiteSpace(PluginRegistryKey) && !string.IsNullOrWhiteSpace(ConfiguratorWebAppUrlRegValue))
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PluginRegistryKey))
                    {
                        if (key != null)
                        {
                            object regValue = key.GetValue(ConfiguratorWebAppUrlRegValue);
                            if (regValue != null)
                            {
                                string valueString = (string)regValue;
                                if (!string.IsNullOrWhiteSpace(valueString))
                                {
                                    configuratorUrl = valueString;
                                }

                                return configuratorUrl;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return configuratorUrl;
            }

            return configuratorUrl;
        }

        /// <summary>
        /// Returns "en-EN" only when GetStringRegistryValue throws, for example on a non-string
        /// value or denied access. A missing key or value gives an empty string, so callers must
        /// handle empty as well.
        /// </summary>
        public string GetUiLanguageCode(string regPath, string regValue)
        {
            string stringValue = string.Empty;

            try
            {
                stringValue = GetStringRegistryValue(regPath, regValue);
            }
            catch (Exception)
            {
                return "en-EN";
            }
            return stringValue;
        }

        /// <summary>
        /// Reads a string value under HKEY_LOCAL_MACHINE and returns empty when either name is
        /// blank or the key or value is missing. A whitespace-only value falls through to the final
        /// return and comes back as is. A non-string value makes the cast throw
        /// InvalidCastException to the caller.
        /// </summary>
        public string GetStringRegistryValue(string regPath, string regValueField)
        {
            string stringValue = string.Empty;
            if (!string.IsNullOrWhiteSpace(regPath) && !string.IsNullOrWhiteSpace(regValueField))
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regPath))
                {
                    if (key != null)
                    {
                        object regValue = key.GetValue(regValueField);
                        if (regValue != null)
                        {
                            stringValue = (string)regValue;
                            if (!string.IsNullOrWhiteSpace(stringValue))
                            {
                                return stringValue;
                            }
                        }
                    }
                }
            }

            return stringValue;
        }

        /// <summary>
        /// Same lookup and fallbacks as GetConfiguratorUrl, but reads the value named
        /// ConfiguratorApiUrlRegValue.
        /// </summary>
        public string GetApiUrl(string apiUrl)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(PluginRegistryKey) && !string.IsNullOrWhiteSpace(ConfiguratorApiUrlRegValue))
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PluginRegistryKey))
                    {
                        if (key != null)
                        {
                            object regValue = key.GetValue(ConfiguratorApiUrlRegValue);
                            if (regValue != null)
                            {
                                string valueString = (string)regValue;
                                if (!string.IsNullOrWhiteSpace(valueString))
                                {
                                    apiUrl = valueString;
                                }

                                return apiUrl;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return apiUrl;
            }

            return apiUrl;
        }

        /// <summary>
        /// Treats a file as locked when an exclusive read/write open throws IOException. This
        /// includes a file that vanished in between, because FileNotFoundException derives from
        /// IOException. Other exceptions, such as UnauthorizedAccessException on a read-only file,
        /// propagate up through ApplicationTempFilesClear.
        /// </summary>
        private bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                // Closing in finally keeps the test itself from leaving the file held open.
                if (stream != null)
                    stream.Close();
            }
            return false;
        }

        private string GetDebugModeCuixFilePath(string filename)
        {
            // Places the file one folder above the installation directory reported by
            // InstallationInfo; the "\.." segment is left in the string as is.
            return InstallationInfo.GetInstance().GetInstallationDirectory() + "\\..\\" + filename;
        }

        /// <summary>
        /// Handles only the top-level files of dir. The lock test and the delete are separate
        /// steps, so File.Delete throws if another process opens the file between them.
        /// </summary>
        private void DeleteAllUnlockedFiles(string dir)
        {
            foreach (var file in Directory.GetFiles(dir))
            {
                if (!IsFileLocked(new FileInfo(file)))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
