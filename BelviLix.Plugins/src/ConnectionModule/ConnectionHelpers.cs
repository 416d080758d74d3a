/*
 * Opens the dimensioning software for an AHU or device project and turns its XML result back into
 * a project. WebConnectorModule fills a web view model with the first usable airflow, pressure or
 * size values from the input, builds the web address from its post data, then either runs
 * PluginUI.exe as a child process or shows a dialog in this process. The downloaded XML is
 * deserialized with the known types, stamped with customer data and passed to the
 * ConfirmProjectFileSaving hook, and the files it links to are fetched. Win32ConnectorModule
 * instead runs a local executable whose arguments subclasses supply, and converts the XML file
 * that executable writes. The connection mode of the last AHU call is kept for GetConnectionMode.
 */
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using BelviLix.Plugins.Models.Device;
using BelviLix.Plugins.UI;
using BelviLix.Plugins.ViewModels;
using BrivoLin.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace BelviLix.Plugins.ConnectionModule
{
    /// <summary>
    /// Subclasses can override both OpenDimensioningSoftware overloads and
    /// ConfirmProjectFileSaving, because all three are virtual.
    /// </summary>
    public class WebConnectorModule
    {
        /// <summary>
        /// Passed unchanged to the project deserializers.
        /// </summary>
        protected List<Type> knownTypes;
        /// <summary>
        /// Set only by the AHU overload and read back through GetConnectionMode.
        /// </summary>
        protected ConnectionMode connectionMode;

        private string dimensioningProgramName = string.Empty;

        public WebConnectorModule(string dimensioningProgramName, List<Type> knownTypes)
        {
            this.dimensioningProgramName = dimensioningProgramName;
            this.knownTypes = knownTypes;
        }

        public bool ResetPassword { get; set; }

        /// <summary>
        /// Returns null when the run is cancelled or fails, yields no text, or cannot be
        /// deserialized. retVal reports the outcome of the dialog or of the process.
        /// </summary>
        public virtual AhuProject OpenDimensioningSoftware(AhuProject projectIn, CustomerData customerData, ConnectionMode mode, out bool? retVal, 
            string specialName = "", string specialValue = "", bool callerIsRevitPlugin = false, string downloadExtension = ".xml")
        {
            retVal = false;

            var vm = new WebApplicationViewModel(customerData.ApplicationName, callerIsRevitPlugin);

            vm.SessionID = customerData.SessionGuid.ToString();
            vm.DownloadUri = customerData.XMLDownloadUrl + customerData.SessionGuid.ToString() + downloadExtension;

            string Qtt_1 = string.Empty;
            string Qtt_2 = string.Empty;
            string Pdyn = string.Empty;
            string Pdyn_2 = string.Empty;
            string Pdyn_u = string.Empty;
            string Pdyn_j = string.Empty;

            if (projectIn != null && projectIn.Ahus != null && projectIn.Ahus.Count > 0)
            {
                // Each value keeps the first one across the input AHUs that is neither empty nor
                // "0". For example, supply flows of "0", "1200" and "900" give "1200".
                foreach (var ahu in projectIn.Ahus)
                {
                    if (Qtt_1 == "0" || Qtt_1 == string.Empty)
                    {
                        Qtt_1 = ahu.Properties.GetPropertyValue<string>("AirFlowSupply_ls", Qtt_1);
                    }
                    if (Qtt_2 == "0" || Qtt_2 == string.Empty)
                    {
                        Qtt_2 = ahu.Properties.GetPropertyValue<string>("AirFlowExtract_ls", Qtt_2);
                    }
                    if (Pdyn == "0" || Pdyn == string.Empty)
                    {
                        Pdyn = ahu.Properties.GetPropertyValue<string>("PressureDropSupply_Pa", Pdyn);
                    }
                    if (Pdyn_2 == "0" || Pdyn_2 == string.Empty)
                    {
                        Pdyn_2 = ahu.Properties.GetPropertyValue<string>("PressureDropExtract_Pa", Pdyn_2);
                    }
                    if (Pdyn_u == "0" || Pdyn_u == string.Empty)
                    {
                        Pdyn_u = ahu.Properties.GetPropertyValue<string>("PressureDropOutdoor_Pa", Pdyn_u);
                    }
                    if (Pdyn_j == "0" || Pdyn_j == string.Empty)
                    {
                        Pdyn_j = ahu.Properties.GetPropertyValue<string>("PressureDropExhaust_Pa", Pdyn_j);
                    }
                }
            }
            vm.AirFlowSupply_ls = Qtt_1;
            vm.AirFlowExtract_ls = Qtt_2;
            vm.PressureDropSupply_Pa = Pdyn;
            vm.PressureDropExtract_Pa = Pdyn_2;
            vm.PressureDropOutdoor_Pa = Pdyn_u;
            vm.PressureDropExhaust_Pa = Pdyn_j;
            vm.SpecialName = specialName;
            vm.SpecialValue = specialValue;

            // Insert asks for a new unit. Update needs projectIn to hold at least one AHU, because
            // the first AHU's parent ID and own ID select the unit to open. Any other mode leaves
            // PostAction unset.
            if (mode == ConnectionMode.Insert)
            {
                vm.PostAction = "new";
            }
            else if (mode == ConnectionMode.Update)
            {
                vm.ProjectID = projectIn.Ahus[0].ParentID;
                vm.AhuID = projectIn.Ahus[0].ID;
                vm.PostAction = "open";
            }

            this.connectionMode = mode;

            // The UTF-8 post data is decoded back to text and used as the query string. With no
            // items, the address is the bare URL with no trailing "?".
            string postData = Encoding.UTF8.GetString(vm.GetPostData());

            if (string.IsNullOrEmpty(postData))
            {
                vm.Address = customerData.WebApplicationUrl;
            }
            else
            {
                vm.Address = customerData.WebApplicationUrl + "?" + postData;
            }
            vm.LogOutAddress = customerData.LogOutAddress;

            // When PluginUI.exe is found, the web application runs in that separate process.
            // Otherwise GetPluginUiPath returns an empty string, File.Exists fails and the dialog
            // is shown in this process.
            var path = GetPluginUiPath();

            bool invalidExtension = false;

            if (File.Exists(path))
            {
                String tempFilePath = Utils.GetApplicationTempPath(customerData.ApplicationName);

                // The local target is the temp folder plus the last segment of the download URI,
                // which is the session GUID followed by downloadExtension.
                String fileName = tempFilePath + "\\" + Path.GetFileName(vm.DownloadUri);

                // Removes a result left by an earlier run, so a stale file cannot be picked up
                // below.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                string runArg = customerData.ServerInvokes ? string.Empty : "Continue";
                var ps = new ProcessStartInfo();
                ps.CreateNoWindow = false;
                ps.UseShellExecute = false;
                ps.FileName = path;
                ps.WindowStyle = ProcessWindowStyle.Hidden;
                // The arguments are, in order: run, the web address, the application name, runArg
                // (empty when ServerInvokes is set, else "Continue"), the download URI and the
                // local file path. Each is quoted so that spaces, quotes and trailing backslashes
                // survive parsing.
                ps.Arguments = "run " + QuoteArgument(vm.Address) + " " + QuoteArgument(customerData.ApplicationName) + " " + QuoteArgument(runArg) + " " + QuoteArgument(vm.DownloadUri) + " " + QuoteArgument(fileName);

                try
                {
                    // Blocks until the child exits. Exit code 1 means success, and any other code
                    // gives false. If the process cannot start, the exception is swallowed and
                    // retVal stays false.
                    using (Process exeProcess = Process.Start(ps))
                    {
                        exeProcess.WaitForExit();
                        retVal = exeProcess.ExitCode == 1;
                    }
                }
                catch { }

                try
                {
#pragma warning disable CS0219 // Variable is assigned but its value is never used
                    string toBeLoaded = string.Empty;
#pragma warning restore CS0219 // Variable is assigned but its value is never used

                    // Only the file ending in .xml and named after this session is taken.
                    foreach (String prepFile in Directory.GetFiles(Path.GetDirectoryName(fileName)))
                    {
                        // Becomes true only when downloadExtension is not .xml and the folder
                        // holds at least one file. When true, it later suppresses the DXF download
                        // step.
                        if (downloadExtension != ".xml" && !invalidExtension)
                        {
                            invalidExtension = true;
                        }

                        // Names are compared without their extensions and without regard to case,
                        // so for a non-.xml download the .xml file with the same session name is
                        // still the one read.
                        if (prepFile.ToLower().EndsWith(".xml") && string.Equals(Path.GetFileNameWithoutExtension(prepFile), Path.GetFileNameWithoutExtension(fileName), StringComparison.OrdinalIgnoreCase))
                        {
                            toBeLoaded = prepFile;
                            break;
                        }
                    }

                    if (!string.IsNullOrEmpty(toBeLoaded) && File.Exists(toBeLoaded))
                    {
                        vm.DownloadingResults = File.ReadAllText(toBeLoaded);
                    }
                }
                catch (Exception)
                { }
                
            }
            else
            {
                var view = new WebApplicationView(vm);

                try
                {
                    // ShowDialog's result becomes retVal, and a Win32Exception from the dialog
                    // ends the call with null.
                    retVal = view.ShowDialog();
                    this.ResetPassword = view.ResetPassword;
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    return null;
                }

                // Detaches the view model from the closed view.
                view.DataContext = null;
                view = null;
            }
            
            // Only an explicit false aborts here. A null dialog result still continues as long as
            // some text was downloaded.
            if ((retVal == false) || string.IsNullOrEmpty(vm.DownloadingResults))
            {
                return null;
            }

            AhuProject acClone = AhuProject.DeserializeAhusAndComponents(vm.DownloadingResults, this.knownTypes);

            if (acClone == null)
            {
                return null;
            }

            // Each returned AHU takes the first input AHU's connection systems when an input
            // exists. The customer data is set on the AHU and on every child, and the vendor comes
            // from the customer.
            foreach (var ahu in acClone.Ahus)
            {
                if (projectIn != null && projectIn.Ahus != null && projectIn.Ahus.Count > 0)
                {
                    ahu.CopyConnectionSystems(projectIn.Ahus[0]);
                }

                ahu.CustomerData = customerData;
                ahu.Childs.ForEach(child => child.CustomerData = customerData);

                ahu.Vendor = ahu.CustomerData.Customer;
            }

            foreach (var autoAhu in acClone.Ahus)
            {
                autoAhu.CalculateDpMinMaxLimits();
            }

            // The hook receives only the file-name part of the project ID and may rewrite
            // projectFile by reference. The base version leaves it unchanged.
            string projectFile = acClone.ID;

            ConfirmProjectFileSaving(Path.GetFileName(acClone.ID), customerData, ref projectFile);

            // Only when the input project has AHUs does the confirmed path become the project ID
            // and every AHU's ParentID. Without input AHUs, the deserialized ID stays.
            if (acClone != null && projectIn != null && projectIn.Ahus != null && projectIn.Ahus.Count > 0)
            {
                acClone.ID = projectFile;
                foreach (var ahu in acClone.Ahus)
                {
                    ahu.CopyConnectionSystems(projectIn.Ahus[0]);
                    ahu.CustomerData = customerData;
                    ahu.ParentID = projectFile;

                    ahu.Childs.ForEach(child => child.CustomerData = customerData);
                }
            }

            // The linked DXF files are fetched into the temp folder unless invalidExtension was
            // set.
            if (!invalidExtension)
            {
                DownLoadingAssistant download = new DownLoadingAssistant
                {
                    DownloadUri = customerData.XMLDownloadUrl,
                    DownloadPath = Utils.GetApplicationTempPath(customerData.ApplicationName),
                    Project = acClone
                };

                download.RunDownload();
            }

            return acClone;
        }

        /// <summary>
        /// The device variant always downloads a .xml file, starts retVal at true and shows one of
        /// two dialogs in this process rather than starting an external one. Unlike the AHU
        /// overload, it does not record the connection mode.
        /// </summary>
        public virtual DeviceProject OpenDimensioningSoftware(DeviceProject projectIn, CustomerData customerData, ConnectionMode mode, out bool? retVal,
            string specialName = "", string specialValue = "", bool callerIsRevitPlugin = false)
        {
            retVal = true;

            var vm = new DeviceWebApplicationViewModel(customerData.ApplicationName, callerIsRevitPlugin);
            vm.SessionID = customerData.SessionGuid.ToString();
            vm.DownloadUri = customerData.XMLDownloadUrl + customerData.SessionGuid.ToString() + ".xml";

            string Shape_ID = string.Empty;
            string Diameter_mm = string.Empty;
            string Width_mm = string.Empty;
            string Height_mm = string.Empty;
            string AirFlow_ls = string.Empty;
            string Sound_dB = string.Empty;

            // Applies the same rule as the AHU loop (first value that is neither empty nor "0")
            // through GetValueIfNotYetValid. The sound value is read from the "Sounds_dB"
            // property.
            if (projectIn != null && projectIn.Devices != null && projectIn.Devices.Count > 0)
            {
                foreach (var device in projectIn.Devices)
                {
                    Shape_ID = GetValueIfNotYetValid(Shape_ID, "Shape_ID", device);
                    Diameter_mm = GetValueIfNotYetValid(Diameter_mm, "Diameter_mm", device);
                    Width_mm = GetValueIfNotYetValid(Width_mm, "Width_mm", device);
                    Height_mm = GetValueIfNotYetValid(Height_mm, "Height_mm", device);
                    AirFlow_ls = GetValueIfNotYetValid(AirFlow_ls, "AirFlow_ls", device);
                    Sound_dB = GetValueIfNotYetValid(Sound_dB, "Sounds_dB", device);
                }
            }
            vm.ShapeID = Shape_ID;
            vm.Diameter_mm = Diameter_mm;
            vm.Width_mm = Width_mm;
            vm.Height_mm = Height_mm;
            vm.AirFlow_ls = AirFlow_ls;
            vm.Sound_dB = Sound_dB;
            vm.SpecialName = specialName;
            vm.SpecialValue = specialValue;

            string postData = Encoding.UTF8.GetString(vm.GetPostData());

            if (string.IsNullOrEmpty(postData))
            {
                vm.Address = customerData.WebApplicationUrl;
            }
            else
            {
                vm.Address = customerData.WebApplicationUrl + "?" + postData;
            }

            vm.LogOutAddress = customerData.LogOutAddress;

            // When callerIsRevitPlugin is set, the plain web view is used. Other callers get the
            // user-code view, and vm.UserCode is later copied to each device.
            if (callerIsRevitPlugin)
            {
                var view = new WebApplicationView(vm);

                try
                {
                    retVal = view.ShowDialog();
                    this.ResetPassword = view.ResetPassword;
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    return null;
                }

                view.DataContext = null;
                view = null;
            }
            else
            {
                var view = new WebApplicationWithUserCodeView(vm);

                try
                {
                    retVal = view.ShowDialog();
                    this.ResetPassword = view.ResetPassword;
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    return null;
                }

                view.DataContext = null;
                view = null;
            }

            // Only an explicit false aborts. A null dialog result goes on to deserialization.
            if (retVal == false)
            {
                return null;
            }

            DeviceProject acClone = DeviceProject.DeserializeDevices(vm.DownloadingResults, this.knownTypes);

            // Deserialization may return null, in which case the per-device setup below is
            // skipped.
            if (acClone != null)
            {
                foreach (var device in acClone.Devices)
                {
                    device.CustomerData = customerData;
                    device.UserCode = vm.UserCode;
                    // Each device takes ReplacableElement and the integer Shape_ID from the first
                    // input device, when that device exists.
                    if (projectIn != null && projectIn.Devices != null && projectIn.Devices.Count > 0 && projectIn.Devices[0] != null)
                    {
                        device.ReplacableElement = projectIn.Devices[0].ReplacableElement;
                        device.Properties.SetPropertyValue<int>("Shape_ID", projectIn.Devices[0].Properties.GetPropertyValue<int>("Shape_ID"));
                    }
                }

                {
                    string projectFile = acClone.ID;
                    ConfirmProjectFileSaving(Path.GetFileName(acClone.ID), customerData, ref projectFile);
                }
            }

            if (acClone != null && projectIn != null && projectIn.Devices != null && projectIn.Devices.Count > 0)
            {
                foreach (var device in acClone.Devices)
                {
                    device.CustomerData = customerData;
                }
            }

            // Runs even when acClone is null, in which case RunDownload returns false without
            // fetching anything. The files fetched are the devices' database files.
            DownLoadingAssistantForDeviceProject download = new DownLoadingAssistantForDeviceProject
            {
                DownloadUri = customerData.XMLDownloadUrl,
                DownloadPath = Utils.GetApplicationTempPath(customerData.ApplicationName),
                Project = acClone
            };

            download.RunDownload();

            return acClone;
        }

        /// <summary>
        /// Called after deserialization with the file name of the result's ID. Overrides may change
        /// projectFile through the ref. The base version does nothing and returns 0.
        /// </summary>
        public virtual int ConfirmProjectFileSaving(string projectFileName, CustomerData customerData,
            ref string projectFile)
        {
            return 0;
        }

        /// <summary>
        /// Returns the mode stored by the last AHU call, or the enum's zero value if no such call
        /// was made.
        /// </summary>
        public ConnectionMode GetConnectionMode()
        {
            return this.connectionMode;
        }

        /// <summary>
        /// Keeps value unless it is empty or "0". In that case the device property named valueName
        /// is read, with the current value passed as the second argument.
        /// </summary>
        private string GetValueIfNotYetValid(string value, string valueName, PluginDevice pluginDevice)
        {
            if (value == "0" || value == string.Empty)
            {
                value = pluginDevice.Properties.GetPropertyValue<string>(valueName, value);
            }

            return value;
        }

        /// <summary>
        /// Wraps a value in double quotes for Windows command-line parsing. Backslashes are counted
        /// and written as they are unless a quote follows. Before a quote they are doubled, and one
        /// more is added to escape the quote. Trailing backslashes are doubled before the closing
        /// quote. For example, a"b gives "a\"b", C:\dir\ gives "C:\dir\\", and null gives "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var quoted = new StringBuilder("\"");
            int backslashes = 0;

            foreach (char ch in value ?? string.Empty)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }

                quoted.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                quoted.Append(ch);
            }

            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        /// <summary>
        /// Looks for PluginUI.exe beside the assembly that holds Utils, then in its parent folder,
        /// then in the grandparent folder. Returns an empty string when none of them has it, or
        /// when a lookup throws, such as when a parent folder is null at a drive root.
        /// </summary>
        protected string GetPluginUiPath()
        {
            
            var curPath = Directory.GetParent(Assembly.GetAssembly(typeof(Utils)).Location).ToString();

            var executablePath = curPath + "//PluginUI.exe";

            try
            {
                if (!File.Exists(executablePath))
                {
                    var ps1 = Directory.GetParent(curPath);

                    if (ps1.Exists)
                    {
                        executablePath = ps1.FullName + "//PluginUI.exe";
                    }

                    if (!File.Exists(executablePath))
                    {
                        ps1 = Directory.GetParent(ps1.FullName);

                        if (ps1.Exists)
                        {
                            executablePath = ps1.FullName + "//PluginUI.exe";
                        }
                    }

                    if (!File.Exists(executablePath))
                    {
                        return string.Empty;
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }

            return executablePath;
        }
    }

    /// <summary>
    /// Connector for a locally installed executable. Subclasses define its command line through
    /// GetArgumentsForDimensioningProgram.
    /// </summary>
    public abstract class Win32ConnectorModule
    {
        private List<Type> knownTypes;
        private string dimensioningProgramName = string.Empty;


        public Win32ConnectorModule(string dimensioningProgramName, List<Type> knownTypes)
        {
            this.dimensioningProgramName = dimensioningProgramName;
            this.knownTypes = knownTypes;
        }

        /// <summary>
        /// Shows a message box and returns null when exeName is missing. Otherwise it runs the
        /// program, treats exit code 0 as success, and converts the XML it wrote even when the code
        /// is not 0.
        /// </summary>
        public virtual AhuProject OpenDimensioningSoftware(AhuProject projectIn, CustomerData customerData, ConnectionMode mode, out bool? retVal, string exeName)
        {
            retVal = false;

            if (!File.Exists(exeName))
            {
                System.Windows.MessageBox.Show("Cannot find " + this.dimensioningProgramName + ". Make sure newest version of " + this.dimensioningProgramName + " is installed.", customerData.GetApplicationNameVersion());

                return null;
            }

            // A fresh GUID names the result file, so each run writes to its own path in the temp
            // folder.
            String xmlFileName = Utils.GetApplicationTempPath(customerData.ApplicationName) + Guid.NewGuid().ToString() + ".xml";

            string argumentsForExe = GetArgumentsForDimensioningProgram(projectIn, mode, xmlFileName);

            Win32Application winApp = new Win32Application(exeName);
            int retval = winApp.Run(argumentsForExe);

            retVal = (retval == 0);

            AhuProject acClone = AhuProject.ConvertXmlToProject(xmlFileName, projectIn, this.knownTypes, customerData);

            // Dp limits are computed for each AHU only when the conversion produced a project.
            if (acClone != null)
            {
                foreach (var autoAhu in acClone.Ahus)
                {
                    autoAhu.CalculateDpMinMaxLimits();
                }
            }

            return acClone;
        }

        /// <summary>
        /// Must build the command line for the given mode and include xmlFileName, because the
        /// result is read back from that path.
        /// </summary>
        protected abstract string GetArgumentsForDimensioningProgram(AhuProject projectIn, ConnectionMode mode, string xmlFileName);
    }

}
