/*
 * Hosts the web dimensioning page in a dialog and collects its result. The constructor posts the
 * first input string as a form body, and each completed page load is checked. On a results page,
 * the XML file named after the session GUID is downloaded asynchronously. The confirm button is
 * enabled only after that download adds its text to DimensionOutputList, and confirming closes the
 * dialog with a true result for SiemensCM to read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Net;

namespace BelviLix.Plugins.Siemens.CM
{
    public partial class SiemensView : Window
    {
        /// <summary>
        /// Only the first input is used: its method marker sets the button label, and its UTF-8
        /// bytes are posted.
        /// </summary>
        public SiemensView(Version pluginVersion_, string applicationName_, List<string> siemensInputList_, Guid sessionID_)
        {
            InitializeComponent();
            this.Title = applicationName_ + " " + string.Format("{0}.{1}.{2}", pluginVersion_.Major, pluginVersion_.Minor, pluginVersion_.Build);
            // If neither marker is present, the label stays as set in the markup.
            if (siemensInputList_[0].Contains("method=INS"))
            {
                this.operationButton.Content = "Insert";                               
            }
            else if(siemensInputList_[0].Contains("method=UPD")) // if not Insert, then must be update
            {
                this.operationButton.Content = "Update";
            }
            // Stays disabled until a result has been downloaded.
            operationButton.IsEnabled = false;
            this.SessionID = sessionID_;
            this.DimensionInputList = siemensInputList_;
            this.DimensionOutputList = new List<string>();
            this.DimensionURL = "http://www.dimtool.example/page_1.asp";
            this.DownloadURL = "http://www.dimtool.example/mCad/";
            this.webBrowser.LoadCompleted += new LoadCompletedEventHandler(LoadCompletedHandler);

            byte[] b = Encoding.UTF8.GetBytes(siemensInputList_[0]);
            string additionalHeaders = "Content-Type: application/x-www-form-urlencoded" +
            Environment.NewLine +  "Cache-Control: no-cache";

            // Passing post data makes the browser send a POST with the given headers; the empty
            // frame name targets the control itself.
            webBrowser.Navigate(new Uri(DimensionURL), string.Empty, b, additionalHeaders);
        }

        public string DimensionURL { get; private set; }
        public string DownloadURL { get; private set; }
        public Guid SessionID { get; private set; }
        public List<string> DimensionInputList { get; private set; }
        public List<string> DimensionOutputList { get; set; }

        private void LoadCompletedHandler(object sender, NavigationEventArgs e)
        {
            // Any page other than a results or tender page disables the button again, so leaving
            // the results page needs a fresh download before confirming.
            if (webBrowser.Source.AbsoluteUri.ToString().Contains("resultspage.asp") ||
                webBrowser.Source.AbsoluteUri.ToString().Contains("tender.asp"))
            {
                DownloadFile();
            }
            else
            {
                operationButton.IsEnabled = false;
            }
        }

        private void OperationButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void DownloadFile()
        {
            using (WebClient downloader = new WebClient())
            {
                try
                {
                    downloader.Encoding = Encoding.UTF8;
                    downloader.DownloadStringCompleted += new DownloadStringCompletedEventHandler(DownloadFileCompletedHandler);
                    // The file name is the session GUID plus ".xml" under DownloadURL; the
                    // completed handler runs later.
                    downloader.DownloadStringAsync(new Uri(DownloadURL + this.SessionID + ".xml"));
                }
                catch
                {
                    return;
                }
            }
        }

        private void DownloadFileCompletedHandler(object sender, DownloadStringCompletedEventArgs e)
        {
            // Only a download that was neither cancelled nor failed is stored and enables the
            // button; otherwise the button stays as it is.
            if (!e.Cancelled & e.Error == null)
            {
                DimensionOutputList.Add(e.Result);
                operationButton.IsEnabled = true;
            }
        }
    }
}
