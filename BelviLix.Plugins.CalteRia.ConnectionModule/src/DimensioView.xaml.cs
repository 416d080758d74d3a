using EO.WebBrowser;
using EO.Wpf;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace BelviLix.Plugins.CalteRia.ConnectionModule
{
    /// <summary>
    /// Interaction logic for DimensioView.xaml
    /// </summary>
    public partial class DimensioView : Window
    {
        public DimensioView(string applicationUrl, String applicationName, String pluginVersion)
        {
            const string LICENSE_KEY = "YOUR_EO_LICENSE_KEY";

            // The license is registered before InitializeComponent, so it is in place before the
            // XAML creates EOControl.
            EO.WebBrowser.Runtime.AddLicense(LICENSE_KEY);


            InitializeComponent();

            this.Title = applicationName + " " + pluginVersion;
            // Load a web page using the WebView property of the WebControl.
            EOControl.WebView.Url = applicationUrl;
            EOControl.WebView.JSExtInvoke += new EO.WebBrowser.JSExtInvokeHandler(WebView_JSExtInvokeHandler);
            EOControl.WebView.LoadFailed += new EO.WebBrowser.LoadFailedEventHandler(WebView_LoadFailedEventHandler);
            //handle new window (link clicks) from the online service
            EOControl.WebView.NewWindow += new EO.WebBrowser.NewWindowHandler(WebView_NewWindowEventHandler);
        }

        /// <summary>
        /// Set only by InsertProduct; read it after ShowDialog returns true.
        /// </summary>
        public String DimensioOutput { get; set; }

        private void WebView_NewWindowEventHandler(object sender, NewWindowEventArgs e)
        {
            //link clicked from the online service should be opened in external browser
            Uri targetUri;
            // Only absolute http or https targets are passed to the shell; relative URLs and other
            // schemes are ignored here.
            if (Uri.TryCreate(e.TargetUrl, UriKind.Absolute, out targetUri)
                && (targetUri.Scheme == Uri.UriSchemeHttp || targetUri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(targetUri.AbsoluteUri);
            }
        }

        private void WebView_JSExtInvokeHandler(object sender, JSExtInvokeArgs e)
        {
            //use of following functions are enabled in the online service
            //for the communication with the plugin

            //GetPdf - getting the pdf catalog from the online service
            //InsertProduct - inserting the selected air device to the project
            try
            {
                // Names are matched case-sensitively; any other name reaches the throw below and
                // closes the window.
                if (e.FunctionName.Equals("InsertProduct"))
                {
                    // A non-string first argument leaves DimensioOutput null while DialogResult is
                    // still set to true.
                    DimensioOutput = ((object[])(e.Arguments))[0] as String;
                    // Setting DialogResult throws unless the window was opened with ShowDialog;
                    // the catch below then closes it without a result.
                    this.DialogResult = true;
                    this.Close();
                }
                else if (e.FunctionName.Equals("GetPdf"))
                {
                    //get the pdf file link
                    string pdfLink = (((object[])(e.Arguments))[0] as String);

                    string tmpFilePath = Path.GetTempFileName();
                    // The .pdf extension lets Process.Start open the file with the default PDF
                    // viewer.
                    tmpFilePath = Path.ChangeExtension(tmpFilePath, "pdf");

                    try
                    {
                        //download the catalog pdf to the local temp folder
                        using (WebClient Client = new WebClient())
                        {
                            Client.DownloadFile(pdfLink, tmpFilePath);
                        }

                        Process.Start(tmpFilePath);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        // Rethrown so the outer catch closes the window.
                        throw;
                    }
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                // DialogResult is not set here, so ShowDialog does not return true.
                this.Close();
            }
        }

        private void WebView_LoadFailedEventHandler(object sender, LoadFailedEventArgs e)
        {
            // Use the default error page.
            e.UseDefaultMessage();
        }
    }
}
