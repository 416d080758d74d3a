/*
 * A dialog that edits and inserts an air device package. The view model is both the data context
 * and the validator: Insert closes with a true result only when Validate succeeds, and otherwise
 * shows its message. Numeric boxes accept only digits, and a rejected keystroke or an emptied box
 * resets the text to 0.
 */
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.UI.ViewModels;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelviLix.Plugins.UI.Views
{
    /// <summary>
    /// Interaction logic for InsertAirDevicePackageView.xaml
    /// </summary>
    public partial class InsertAirDevicePackageView : Window
    {
        private AirDevicePackageViewModel viewModel;
        private CustomerData customerData;


        public InsertAirDevicePackageView(AirDevicePackageViewModel viewModel, CustomerData customerData)
        {
            DataContext = viewModel;
            this.viewModel = viewModel;
            InitializeComponent();
            this.customerData = customerData;
        }

        private void InsertClick(object sender, RoutedEventArgs e)
        {
            string msgTxt = string.Empty;
            if (viewModel.Validate(ref msgTxt))
            {
                DialogResult = true;
                Close();
            }
            else
            {
                MessageBox.Show(msgTxt, customerData.GetApplicationNameVersion());
            }
        }

        private void NumericValuePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // Input containing any non-digit is marked handled, which blocks it, and the box is
            // then set to 0; for example, typing a minus sign turns the value into 0.
            e.Handled = regex.IsMatch(e.Text);

            if (e.Handled)
            {
                ((TextBox)sender).Text = "0";
            }
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void NumericValueTextChanged(object sender, TextChangedEventArgs e)
        {
            if (((TextBox)sender).Text == string.Empty)
            {
                ((TextBox)sender).Text = "0";
            }
        }
    }
}
