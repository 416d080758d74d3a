/*
 * Asks for an offset and a positive airflow and hands them back to the caller. The constructor
 * fills both text boxes. Each TextChanged handler re-parses its box and sets one validity flag,
 * and ButtonOKHandler enables OK only when both flags hold. OK or Enter parses and rounds the
 * texts into Offset and AirFlow and closes with DialogResult true, while Cancel closes with false.
 * The caller should read the properties only after a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;

namespace BelviLix.Plugins.UI
{
    /// <summary>
    /// The dialog for the air diffusers. The dialog asks for
    /// offset and airflow.
    /// </summary>
    public partial class InsertDialogRevit : Window
    {
        private bool offsetOK;
        private bool airFlowOK;

        public InsertDialogRevit(string applicationName, float airFlow)
        {
            InitializeComponent();
            Offset = 0.0f;
            AirFlow = airFlow;

            Title = applicationName;

            OffsetTextBox.Text = Offset.ToString("0.0");

            AirFlowTextBox.Text = AirFlow.ToString("0.0###");


            // A zero or negative starting airflow leaves airFlowOK false, so OK stays disabled
            // until a positive value is typed.
            if (AirFlow > 0.0f)
            {
                airFlowOK = true;
            }

            // Sets the button state from the flags at once, so the dialog opens with OK matching
            // its starting values.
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

        /// <summary>
        /// Gets the offset.
        /// </summary>
        public float Offset { get; private set; }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            ExitDialogWithOK();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OffsetTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            offsetOK = false;
            var newOffset = 0.0f;
            // Any parsable number, including zero and negatives, is a valid offset; only the
            // airflow box demands a positive value.
            if (float.TryParse(OffsetTextBox.Text, out newOffset))
            {
                offsetOK = true;
            }
            ButtonOKHandler();
        }

        private void OffsetTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            offsetOK = false;
            var newOffset = 0.0f;
            if (float.TryParse(OffsetTextBox.Text, out newOffset))
            {
                offsetOK = true;
            }
            ButtonOKHandler();
        }

        private void AirFlowTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The flag is cleared first, so text that fails to parse or is not positive, such as
            // "abc" or "0", disables OK.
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

        private void OffsetTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDownHandler(e);
        }

        private void AirFlowTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDownHandler(e);
        }

        private void ExitDialogWithOK()
        {
            // Offset is rounded to 1 decimal; e.g. 2.46 becomes 2.5. Parsing accepts the same
            // number styles as the float check.
            var offset = decimal.Parse(OffsetTextBox.Text, NumberStyles.Float | NumberStyles.AllowThousands);
            Offset = (float)Math.Round(offset, 1);
            var airFlow = decimal.Parse(AirFlowTextBox.Text, NumberStyles.Float | NumberStyles.AllowThousands);
            // Airflow keeps 4 decimals; for example "12.345678" becomes 12.3457 before the cast to
            // float.
            AirFlow = (float)Math.Round(airFlow, 4);
            DialogResult = true;

            Close();
        }

        private void ButtonOKHandler()
        {
            if (airFlowOK && offsetOK)
            {
                ButtonOk.IsEnabled = true;
            }
            else
            {
                ButtonOk.IsEnabled = false;
            }
        }

        /// <summary>
        /// Enter in any box submits only while OK is enabled, so the keyboard cannot get past the
        /// validity flags.
        /// </summary>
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
