using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;

namespace BelviLix.Plugins.UI
{
    /// <summary>
    /// The dialog for the air diffusers. The dialog asks for
    /// Userkode and airflow.
    /// </summary>
    public partial class InsertDialog : Window
    {
        private bool userCodeOK;
        private bool airFlowOK;

        public InsertDialog(string applicationName_, string userCode_, float airFlow_)
        {
            InitializeComponent();
            UserCode = userCode_;
            AirFlow = airFlow_;

            Title = applicationName_;
            UserCodeTextBox.Text = UserCode;
            // The user code counts as valid from the start even when empty, until TextChanged
            // runs.
            userCodeOK = true;

            // Setting Text raises AirFlowTextBox_TextChanged, so the flag below is recomputed;
            // e.g. 12.34 shows as "12.34" and 12 as "12.0".
            AirFlowTextBox.Text = AirFlow.ToString("0.0###");
            if (AirFlow > 0.0f)
            {
                airFlowOK = true;
            }
            // Puts the OK button in step with the flags set above.
            ButtonOKHandler();
        }

        /// <summary>
        ///  Gets the user code of the product.
        /// </summary>
        public string UserCode { get; private set; }

        /// <summary>
        ///  Gets the air flow.
        /// </summary>
        public float AirFlow { get; private set; }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            ExitDialogWithOK();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void UserCodeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only text counts as a valid user code.
            if (UserCodeTextBox.Text.Length == 0)
            {
                userCodeOK = false;
            }
            else
            {
                userCodeOK = true;
            }
            ButtonOKHandler();
        }

        private void AirFlowTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            airFlowOK = false;
            var newAirFlow = 0.0f;
            if (float.TryParse(AirFlowTextBox.Text, out newAirFlow))
            {
                // Mass balance supports only positive airflow
                if (newAirFlow > 0.0f)
                {
                    airFlowOK = true;
                }
            }

            ButtonOKHandler();
        }

        private void UserCodeTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDownHandler(e);
        }

        private void AirFlowTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDownHandler(e);
        }

        private void ExitDialogWithOK()
        {
            UserCode = UserCodeTextBox.Text;
            // decimal.Parse follows the current culture and accepts the same number styles as the
            // float.TryParse check, so text that enables OK, such as "1e3", parses here.
            var airFlow = decimal.Parse(AirFlowTextBox.Text, NumberStyles.Float | NumberStyles.AllowThousands);
            // Rounds to 4 decimals before converting to float; e.g. 2.123456 becomes 2.1235.
            AirFlow = (float)Math.Round(airFlow, 4);
            DialogResult = true;
            Close();
        }

        private void ButtonOKHandler()
        {
            if (airFlowOK && userCodeOK)
            {
                ButtonOk.IsEnabled = true;
            }
            else
            {
                ButtonOk.IsEnabled = false;
            }
        }

        private void TextBoxKeyDownHandler(KeyEventArgs e)
        {
            // Enter key pressed
            if (e.Key == Key.Return && ButtonOk.IsEnabled)
            {
                ExitDialogWithOK();
            }
        }
    }
}
