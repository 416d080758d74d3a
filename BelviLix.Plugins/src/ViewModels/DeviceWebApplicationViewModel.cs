/*
 * Holds the device inputs for the web application, turns them into a query string and fetches the
 * resulting XML. GetPostData joins the non-empty values as key=value pairs and splits the sound
 * value into octave-band keys. The Download command runs DownloadFile through RunDownload, which
 * throws when nothing came back, and its CanExecute check performs a full download as well.
 */
namespace BelviLix.Plugins.ViewModels
{
    using System;
    using System.Globalization;
    using System.Net;
    using System.Text;
    using System.Threading;
    using BrivoLin.ViewModels;
    using BrivoLin.Utils;
    using System.Windows;

    public class DeviceWebApplicationViewModel : VMBase
    {
        /// <summary>
        /// Chooses which of the two host names prefixes the CID value in the post data.
        /// </summary>
        private bool revit = false;
        /// <summary>
        /// Written only by DownloadFile, and returned by DownloadingResults.
        /// </summary>
        private string downloadingResults = string.Empty;
        private string applicationName = string.Empty;

        public DeviceWebApplicationViewModel(string applicationName, bool callerIsRevitPlugin)
        {
            this.applicationName = applicationName;
            this.revit = callerIsRevitPlugin;
            // Evaluating CanExecute calls CanDownload, which downloads as well, so each evaluation
            // fetches DownloadUri.
            this.Download = new RelayCommand(p => this.RunDownload(), p => this.CanDownload());
        }

        public string Address { get; set; }

        public string LogOutAddress { get; set; }

        public string DownloadUri { get; set; }

        public RelayCommand Download
        { get; set; }

        public string SessionID { get; set; }
        public string ShapeID { get; set; }
        public string Diameter_mm { get; set; }
        public string Width_mm { get; set; }
        public string Height_mm { get; set; }
        public string Sound_dB { get; set; }
        public string SpecialName { get; set; }
        public string SpecialValue { get; set; }
        public string AirFlow_ls { get; set; }

        public string DownloadingResults
        {
            get
            {
                return downloadingResults;
            }
            private set
            {
            }
        }

        public string HelpText
        {
            get
            {
                return "Select silencer and then click Continue to import the silencer into CAD drawing.";
            }

        }

        public Visibility UserCodeVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }

        public string UserCodeText
        {
            get
            {
                return "User code for selected device";
            }
        }        
        public string UserCode { get; set; }
        /// <summary>
        /// Falls back to a fixed name when there is no application name, and to an empty version
        /// when no InstallationInfo instance exists, which leaves a trailing " - ".
        /// </summary>
        public string DialogsTitle
        {
            get
            {
                string appName = "BelviLix plugin";

                if(!string.IsNullOrEmpty(applicationName))
                {
                    appName = applicationName;
                }

                string appVersion = string.Empty;

                if(InstallationInfo.GetInstance() != null)
                {
                    appVersion = InstallationInfo.GetInstance().GetApplicationVersion().ToString();
                }

                return appName + " - " + appVersion;

            }
        }
       
        /// <summary>
        /// Keys come in a fixed order: CON, DMM, WMM, HMM, AF, the sound bands, SID, CID and then
        /// the optional special key. A key whose value is empty is left out.
        /// </summary>
        public byte[] GetPostData()
        {
            string result = string.Empty;
            result = AddPostDataItem(result, "CON", this.ShapeID);
            result = AddPostDataItem(result, "DMM", this.Diameter_mm);
            result = AddPostDataItem(result, "WMM", this.Width_mm);
            result = AddPostDataItem(result, "HMM", this.Height_mm);
            result = AddPostDataItem(result, "AF", this.AirFlow_ls);

            // Each space-separated token fills the next of the eight band keys, and tokens beyond
            // eight are ignored. Every token uses up a slot, so "45  50" (two spaces) gives
            // LW63=45 and LW250=50 while the empty token leaves LW125 out. Floats are written in
            // invariant form.
            if(!string.IsNullOrEmpty(this.Sound_dB))
            {
                String[] SoundValAddr = { "LW63", "LW125", "LW250", "LW500", "LW1K", "LW2K" ,"LW4K" ,"LW8K" };
                string[] vals = this.Sound_dB.Split(' ');
                int i = 0;

                foreach (string val in vals)
                {
                    if (i < SoundValAddr.Length)
                    {
                        float tmpVal = 0;
                        int intValue = 0;
                        if (float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out tmpVal))
                        {

                            result = AddPostDataItem(result, SoundValAddr[i++], tmpVal.ToString(CultureInfo.InvariantCulture));
                        }
                        else if (int.TryParse(val, out intValue))
                        {
                            result = AddPostDataItem(result, SoundValAddr[i++], intValue.ToString());
                        }
                        else
                        {
                            result = AddPostDataItem(result, SoundValAddr[i++], val);
                        }
                    }

                }
            }


            result = AddPostDataItem(result, "SID", this.SessionID);

            string cad = revit ? "Revit" : "AutoCAD";
            // CID is the host prefix followed by the application version.
            result = AddPostDataItem(result, "CID", cad + InstallationInfo.GetInstance().GetApplicationVersion());

            // The special pair is appended last, and only when both the name and the value are
            // non-empty.
            if(!String.IsNullOrEmpty(this.SpecialName))
            {
                result = AddPostDataItem(result, this.SpecialName, this.SpecialValue);

            }

            return Encoding.UTF8.GetBytes(result);
        }

        /// <summary>
        /// Adds command=item, preceded by &amp; unless result is still empty. A null or empty item
        /// returns result unchanged, so "CON=1" plus an empty DMM stays "CON=1".
        /// </summary>
        private string AddPostDataItem(string result, string command, string item)
        {
            if (!string.IsNullOrEmpty(item))
            {
                if (result.Length > 0)
                {
                    result = result + @"&";
                }

                result = result + command + "=" + item;
            }

            return result;
        }

        /// <summary>
        /// RunDownloadWithTimeout calls DownloadFile directly and returns true, so failure is
        /// decided by downloadingResults being empty.
        /// </summary>
        private bool RunDownload()
        {
            if (!this.RunDownloadWithTimeout(this.DownloadFile, TimeSpan.FromMilliseconds(20000)) || string.IsNullOrEmpty(this.downloadingResults))
            {
                throw new Exception("Failed to start the data transmission from web application. Operation can’t be started before last step of dimensioning is finished.");
            }

            return true;
        }

        /// <summary>
        /// Returns false when the download throws. Otherwise it returns true only if the downloaded
        /// text contains "ProductCode".
        /// </summary>
        private bool CanDownload()
        {
            try
            {
                RunDownload();

                if(!string.IsNullOrEmpty(this.DownloadingResults))
                {
                    return this.DownloadingResults.Contains("ProductCode");
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An empty DownloadUri leaves the previous result in place, and any download error empties
        /// it.
        /// </summary>
        private void DownloadFile()
        {
            if(!string.IsNullOrEmpty(this.DownloadUri))
            {
                using (WebClient wc = new WebClient())
                {
                    try
                    {
                        wc.Encoding = Encoding.UTF8;
                        this.downloadingResults = wc.DownloadString(new Uri(this.DownloadUri));
                    }
                    catch (Exception)
                    {
                        this.downloadingResults = string.Empty;
                    }
                }
            }
        }

        private bool RunDownloadWithTimeout(ThreadStart threadStart, TimeSpan timeout)
        {
            this.DownloadFile();
            return true;
        }
    }
}
