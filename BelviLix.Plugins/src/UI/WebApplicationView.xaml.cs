/*
 * Hosts a Windows Forms WebBrowser inside a WPF window and, on creation, posts the view model's
 * form data to its address for either of two view model types. A two-second timer keeps asking WPF
 * to requery command states while the window is open. The first navigation is checked for a login
 * page, which sets ResetPassword. On closing, the window posts to a logout address when the view
 * model provides one, then stops the timer and drops the browser.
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
    /// Interaction logic for WebApplicationView.xaml
    /// </summary>
    public partial class WebApplicationView : Window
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
        /// <param name="webApplicationViewModel"></param>
        public WebApplicationView(object webApplicationViewModel)
        {
            DataContext = webApplicationViewModel;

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
                // Any other data context type gets no navigation, which leaves the browser blank.
                if (webApplicationViewModel is WebApplicationViewModel)
                {
                    WebApplicationViewModel appVM = webApplicationViewModel as WebApplicationViewModel;
                    webBrowser.Navigate(new Uri(appVM.Address), String.Empty, appVM.GetPostData(), "Content-Type: application/x-www-form-urlencoded");
                }
                else if (webApplicationViewModel is DeviceWebApplicationViewModel)
                {
                    DeviceWebApplicationViewModel appVM = webApplicationViewModel as DeviceWebApplicationViewModel;
                    webBrowser.Navigate(new Uri(appVM.Address), String.Empty, appVM.GetPostData(), "Content-Type: application/x-www-form-urlencoded");
                }
            }
            catch (Exception ex)
            {
                // Any failure while creating the browser or navigating is rethrown as an
                // ApplicationException carrying only the message.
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
            // A true DialogResult lets the caller continue; Cancel leaves it unset, so ShowDialog
            // returns false.
            DialogResult = true;
            Close();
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
            // Only a WebApplicationViewModel data context can log out here; a
            // DeviceWebApplicationViewModel context skips it.
            WebApplicationViewModel dataContext = DataContext as WebApplicationViewModel;
            if (dataContext != null && !String.IsNullOrEmpty(dataContext.LogOutAddress))
            {
                webBrowser.Navigate(new Uri(dataContext.LogOutAddress), String.Empty, dataContext.GetPostData(), "Content-Type: application/x-www-form-urlencoded");
            }
        }
    }
}
