/*
 * Holds the values exchanged with a web application. GetPostData turns the set properties into a
 * form-style request body. The Download command fetches DownloadUri as text into
 * DownloadingResults. CanDownload itself runs the download, so each check of the command's enabled
 * state makes a request.
 */
using BrivoLin.Utils;
using BrivoLin.ViewModels;
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;

namespace BelviLix.Plugins.ViewModels
{
    public class WebApplicationViewModel : VMBase
    {
        bool revit;
        string applicationName = string.Empty;

        public WebApplicationViewModel(string applicationName, bool callerIsRevitPlugin)
        {
            this.applicationName = applicationName;
            revit = callerIsRevitPlugin;

            // Starting empty means RunDownload fails until a download returns text.
            DownloadingResults = string.Empty;

            // Executing calls RunDownload, and the enabled check calls CanDownload.
            Download = new RelayCommand((object p) => RunDownload(),
                (object p) => CanDownload());
        }

        public string Address { get; set; }

        public string LogOutAddress { get; set; }

        public string PostAction { get; set; }

        public string DownloadUri { get; set; }

        public RelayCommand Download { get; set; }

        public string SessionID { get; set; }

        public string UserID { get; set; }

        public string ProjectID { get; set; }

        public string AhuID { get; set; }

        public string SpecialName { get; set; }

        public string SpecialValue { get; set; }

        public string AirFlowSupply_ls { get; set; }

        public string AirFlowExtract_ls { get; set; }

        public string PressureDropSupply_Pa { get; set; }

        public string PressureDropExtract_Pa { get; set; }

        public string PressureDropOutdoor_Pa { get; set; }

        public string PressureDropExhaust_Pa { get; set; }

        public string DownloadingResults { get; set; }

        /// <summary>
        /// Gives "name - version" and falls back to "BelviLix plugin". The version is empty when
        /// there is no InstallationInfo instance, giving for example "BelviLix plugin - ".
        /// </summary>
        public string DialogsTitle
        {
            get
            {
                string applicationTitle = "BelviLix plugin";
                if (!string.IsNullOrEmpty(applicationName))
                {
                    applicationTitle = applicationName;
                }
                string pluginVersion = string.Empty;
                if (InstallationInfo.GetInstance() != null)
                {
                    pluginVersion = InstallationInfo.GetInstance().GetApplicationVersion().ToString();
                }
                return applicationTitle + " - " + pluginVersion;
            }
        }

        public string HelpText
        {
            get
            {
                return "Calculate air handling unit(s) and go to the last tab. Then press Continue button.";
            }
        }

        public Visibility UserCodeVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        public string UserCodeText
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Pairs are joined in a fixed order, and those with empty values are left out. Values are
        /// appended as they are. With PostAction "x" and SessionID "7" on Revit with version 1.2,
        /// the body is "M=x&amp;SID=7&amp;CID=Revit1.2".
        /// </summary>
        public byte[] GetPostData()
        {
            string result = string.Empty;
            result = AddPostDataItem(result, "M", PostAction);
            result = AddPostDataItem(result, "AFS", AirFlowSupply_ls);
            result = AddPostDataItem(result, "AFE", AirFlowExtract_ls);
            result = AddPostDataItem(result, "PDS", PressureDropSupply_Pa);
            result = AddPostDataItem(result, "PDE", PressureDropExtract_Pa);
            result = AddPostDataItem(result, "PDO", PressureDropOutdoor_Pa);
            result = AddPostDataItem(result, "PDH", PressureDropExhaust_Pa);
            result = AddPostDataItem(result, "SID", SessionID);
            string callerInformation = revit ? "Revit" : "MP";
            // CID is never empty, so it is always sent: "Revit" or "MP" followed by the
            // application version.
            result = AddPostDataItem(result, "CID", callerInformation + InstallationInfo.GetInstance().GetApplicationVersion().ToString());
            result = AddPostDataItem(result, "UID", UserID);
            result = AddPostDataItem(result, "PID", ProjectID);
            result = AddPostDataItem(result, "AID", AhuID);
            // The extra pair is sent only when a name is set, and AddPostDataItem still drops it
            // when its value is empty.
            if (!string.IsNullOrEmpty(SpecialName))
            {
                result = AddPostDataItem(result, SpecialName, SpecialValue);
            }
            return Encoding.UTF8.GetBytes(result);
        }

        /// <summary>
        /// "&amp;" is added only when something precedes the pair, so the first pair has no leading
        /// separator.
        /// </summary>
        string AddPostDataItem(string result, string command, string item)
        {
            if (!string.IsNullOrEmpty(item))
            {
                if (result.Length > 0)
                {
                    result += "&";
                }
                result += command + "=" + item;
            }
            return result;
        }

        bool RunDownload()
        {
            // After the download, empty results count as failure and raise an exception, which
            // reaches the command's caller.
            if (!RunDownloadWithTimeout(this.DownloadFile, TimeSpan.FromMilliseconds(20000)) || string.IsNullOrEmpty(DownloadingResults))
            {
                throw new Exception("Failed to start the data transmission from web application. Operation can’t be started before last step of dimensioning is finished.");
            }
            return true;
        }

        /// <summary>
        /// An exception from RunDownload gives false. Otherwise the result is whether the
        /// downloaded text contains "SFP".
        /// </summary>
        bool CanDownload()
        {
            try
            {
                this.RunDownload();
                if (!string.IsNullOrEmpty(this.DownloadingResults))
                {
                    return this.DownloadingResults.Contains("SFP");
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        void DownloadFile()
        {
            // A blank DownloadUri returns early and leaves any earlier DownloadingResults in
            // place.
            if (string.IsNullOrEmpty(DownloadUri))
            {
                return;
            }
            using (var webClient = new WebClient())
            {
                try
                {
                    webClient.Encoding = Encoding.UTF8;
                    DownloadingResults = webClient.DownloadString(new Uri(DownloadUri));
                }
                catch (Exception)
                {
                    // Any download error clears the results, which makes RunDownload throw.
                    DownloadingResults = string.Empty;
                    return;
                }
            }
        }

        private bool RunDownloadWithTimeout(ThreadStart threadStart, TimeSpan timeout)
        {
            // Calls DownloadFile directly on the calling thread and returns true, so RunDownload's
            // outcome rests only on DownloadingResults.
            this.DownloadFile();
            return true;
        }
    }
}
