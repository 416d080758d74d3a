/*
 * Hosts an embedded browser that loads the selector URL and waits for the page to call
 * InsertProduct with the product XML, which it stores in TuiskuXOutput for the caller. The first
 * view constructed sets up one static browser engine that every later instance shares. Closing is
 * turned into hiding so the same window can be shown again.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using EO.WebBrowser;
using EO.WebEngine;

namespace BelviLix.Plugins.Brinevan.ConnectionModule
{
    /// <summary>
    /// Interaction logic for BrinevanView.xaml
    /// </summary>
    public partial class BrinevanView : Window
    {
        private static bool eoRuntimeInitialized = false;
        private static Engine eoEngine;

        private static void InitRuntime()
        {
            EO.WebBrowser.Runtime.AddLicense("YOUR-EO-LICENSE-KEY");

            // A new GUID as the engine name gives each process its own uniquely named engine.
            eoEngine = Engine.Create(Guid.NewGuid().ToString());
         
            eoRuntimeInitialized = true;
        }

        public BrinevanView(Version pluginVersion, string applicationName, string tuiskuxUrl)
        {
            if(eoRuntimeInitialized == false)
            {
                InitRuntime();
            }

            InitializeComponent();

            Title = $"{applicationName} {pluginVersion.Major}.{pluginVersion.Minor}.{pluginVersion.Build}";
            TuiskuxUrl = tuiskuxUrl;
            TuiskuXOutput = string.Empty;

            // The shared engine is attached before OpenUrl sets a URL.
            EOControl.WebView.Engine = eoEngine;

            AddEventHandlers();
        }

        public string TuiskuXOutput { get; set; }
        private string TuiskuxUrl { get; set; }

        public void OpenUrl()
        {
            EOControl.WebView.Url = TuiskuxUrl;
        }

        private void AddEventHandlers()
        {
            EOControl.WebView.JSExtInvoke += WebView_JSExtInvokeHandler;
            EOControl.WebView.LoadFailed += WebView_LoadFailedEventHandler;

            Closing += OnClosing;
        }

        /// <summary>
        /// Cancelling the close keeps the instance usable for the next ShowDialog from the static
        /// view.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// The finally block hides the window for every call from the page, whether or not it was
        /// accepted.
        /// </summary>
        private void WebView_JSExtInvokeHandler(object sender, JSExtInvokeArgs e)
        {
            try
            {
                if (e.FunctionName == "InsertProduct")
                {
                    // A first argument that is not a string gives null, which the caller treats as
                    // no product; a missing argument array throws and the empty catch ignores it.
                    TuiskuXOutput = (e.Arguments as object[])[0] as string;
                    // Setting DialogResult on a modal window starts a close, which OnClosing turns
                    // into a hide.
                    DialogResult = true;
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                Hide();
            }
        }

        private void WebView_LoadFailedEventHandler(object sender, LoadFailedEventArgs e)
        {
            e.UseDefaultMessage();
        }
    }
}
