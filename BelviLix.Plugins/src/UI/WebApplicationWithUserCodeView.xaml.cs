/*
 * Hosts a Windows Forms WebBrowser in a WPF window that, on creation, posts a
 * DeviceWebApplicationViewModel's form data to its address, and refreshes WPF command states every
 * two seconds through a timer. The first navigation is checked for a login page to set
 * ResetPassword. Continue closes with a true result only once the view model holds a non-empty
 * user code; otherwise it shows a prompt. Closing posts to the logout address when one is set,
 * stops the timer and releases the browser.
 */
using BelviLix.Plugins.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace BelviLix.Plugins.UI
{
    /// <summary>
    /// Interaction logic for WebApplicationWithUserCodeView.xaml
    /// </summary>
    public partial class WebApplicationWithUserCodeView : Window
    {
        /// <summary>
        /// Timer for refreshing command states
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Created in the constructor and placed in FormHost; set to null when the window closes.
        /// </summary>
        private WebBrowser webBrowser;
        /// <summary>
        /// Makes WebBrowser_Navigated inspect only the first navigation.
        /// </summary>
        private bool navigatedToOpenPage = false;

        /// <summary>
        /// Creates a new view and attaches given view model to it
        /// </summary>
        /// <param name="webApplicationWithUserCodeViewModel"></param>
        public WebApplicationWithUserCodeView(object webApplicationWithUserCodeViewModel)
        {
            DataContext = webApplicationWithUserCodeViewModel;

            InitializeComponent();

            // This is the Windows Forms timer, so Tick is raised on the UI thread every 2000
            // milliseconds.
            timer = new Timer();
            timer.Interval = 2000;
            timer.Tick += new EventHandler(TimerEvent);
            timer.Enabled = true;

            try
            {
                webBrowser = new WebBrowser();
                webBrowser.ScriptErrorsSuppressed = true;

                FormHost.Child = webBrowser;
                webBrowser.Navigated += new WebBrowserNavigatedEventHandler(WebBrowser_Navigated);

                // With any other data context type appVM is null, the Address access throws, and
                // the catch below rethrows it as an ApplicationException.
                DeviceWebApplicationViewModel appVM = webApplicationWithUserCodeViewModel as DeviceWebApplicationViewModel;
                webBrowser.Navigate(new Uri(appVM.Address), String.Empty, appVM.GetPostData(), "Content-Type: application/x-www-form-urlencoded");

            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }
        }

        public bool ResetPassword { get; set; }

        protected void WebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (!navigatedToOpenPage)
            {
                navigatedToOpenPage = true;
                // Only the URL path is checked for the login page name.
                if (e.Url.AbsolutePath.Contains("Login.aspx"))
                    ResetPassword = true; //we have open the login page to change the password
            }
        }

        protected void Continue_Click(object sender, RoutedEventArgs e)
        {
            DeviceWebApplicationViewModel dataContext = DataContext as DeviceWebApplicationViewModel;
            // The dialog completes only with a non-empty user code on the view model; a null or
            // empty code shows a prompt and keeps the window open.
            if (dataContext != null && !String.IsNullOrEmpty(dataContext.UserCode))
            {
                DialogResult = true;
                Close();
            }
            else System.Windows.MessageBox.Show("Please give first user code.");
        }

        protected void CancelB_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected void Window_Closing(object sender, CancelEventArgs e)
        {
            //If logOut address exists, logs out
            LogOut();

            //Disable timer
            if (timer != null)
            {
                timer.Enabled = false;
                timer = null;
            }

            //Clean browser
            if (webBrowser != null)
            {
                webBrowser = null;
            }
        }

        /// <summary>
        /// Static because it touches no window state; it only asks WPF to re-evaluate CanExecute
        /// for commands.
        /// </summary>
        private static void TimerEvent(Object source, EventArgs e)
        {
            //Refreshes command states
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Performs logout with Post method. Needed for server applications(web products)
        /// </summary>
        private void LogOut()
        {
            DeviceWebApplicationViewModel dataContext = DataContext as DeviceWebApplicationViewModel;
            if (dataContext != null && !String.IsNullOrEmpty(dataContext.LogOutAddress))
            {
                // The logout request posts the same form data that the opening request sent.
                webBrowser.Navigate(new Uri(dataContext.LogOutAddress), String.Empty, dataContext.GetPostData(), "Content-Type: application/x-www-form-urlencoded");
            }
        }
    }
}
