/*
 * Warning dialog whose single button closes it with a true result, letting the caller tell
 * acknowledgment apart from closing it another way.
 */
using System.Windows;
using System.Windows.Controls;
using BelviLix.Plugins.ViewModels;

namespace BelviLix.Plugins.UI.Views
{
    /// <summary>
    /// Interaction logic for WarningView.xaml
    /// </summary>
    public partial class WarningView : Window
    {
        public WarningView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
