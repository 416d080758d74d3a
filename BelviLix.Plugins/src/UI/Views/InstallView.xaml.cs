/*
 * Hosts the install step inside a dialog and exposes PreviewContent as a bindable dependency
 * property. The install button checks the view model's system selections first, then closes the
 * enclosing window with a true dialog result.
 */
using System.Windows;
using System.Windows.Controls;
using BelviLix.Plugins.ViewModels;
using System.Windows.Input;

namespace BelviLix.Plugins.UI.Views
{
    /// <summary>
    /// Interaction logic for InstallView.xaml
    /// </summary>
    public partial class InstallView : UserControl
    {
        public static readonly DependencyProperty PreviewContentProperty = 
            DependencyProperty.Register("PreviewContent", typeof(object), typeof(InstallView));

        public InstallView()
        {
            InitializeComponent();
        }

        public object PreviewContent
        {
            get => this.GetValue(PreviewContentProperty);
            set => SetValue(PreviewContentProperty, value);
        }

        private void InstallB_Click(object sender, RoutedEventArgs e)
        {
            // If the data context is not an InstallViewModel, validation is skipped and the dialog
            // still closes.
            if (this.DataContext is InstallViewModel viewmodel)
            {
                if (!viewmodel.ValidateConnectionSystems())
                {
                    MessageBox.Show("Please make sure that all system selections have been made for selected parts.", viewmodel.CustomerData.GetApplicationNameVersion());
                    return;
                }
            }

            Window dialog = null;
            // The window is found from the keyboard-focused control; when focus is not on a
            // Control, nothing is closed.
            if (Keyboard.FocusedElement is Control focusedControl) dialog = Window.GetWindow(focusedControl);

            if (dialog != null)
            {
                dialog.DialogResult = true;
                dialog.Close();
            }
        }
    }
}
