/*
 * Collects the settings for inserting a hood: supply and exhaust system, user code, description,
 * and top and bottom offsets, which are read from properties after the dialog returns true. The
 * constructor fills the combo boxes with the dictionaries' names, disables a list that is empty
 * (and the supply list when the hood has no supplies), seeds the offsets and a random user code,
 * and then runs the OK check. The text-change handlers keep top and bottom linked by the hood
 * height and rerun the check after every edit. Pressing Return in any text box accepts the dialog
 * only while OK is enabled.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelviLix.Plugins.UI
{
    /// <summary>
    /// Interaction logic for InsertHoodDialogRevit.xaml
    /// </summary>
    public partial class InsertHoodDialogRevit : Window
    {
        /// <summary>
        /// OK stays disabled while the user code is shorter than this; the generated "CLH" plus
        /// five digits is eight characters, so it passes at first.
        /// </summary>
        private static int minUserCodeLength = 5;

        public InsertHoodDialogRevit(string applicationName, int hoodHeight, Dictionary<int, string> supplySystems, Dictionary<int, string> extractSystems, string description, bool hoodHasSupplies)
        {
            InitializeComponent();
            Title = applicationName;
            HoodHeight = hoodHeight;
            SupplySystems = supplySystems;
            ExhaustSystems = extractSystems;
            ExtractSystemsComboBox.IsEnabled = true;
            ExtractSystemsLabel.IsEnabled = true;
            SupplySystemsComboBox.IsEnabled = true;
            SupplySystemsLabel.IsEnabled = true;

            if (hoodHasSupplies)
            {
                if (supplySystems.Count > 0)
                {
                    // Only names are shown; the ID is found again by name on selection, so
                    // duplicate names resolve to the first matching key.
                    SupplySystemsComboBox.ItemsSource = supplySystems.ToList().Select((KeyValuePair<int, string> name) => name.Value);
                    SupplySystemsComboBox.SelectedIndex = 0;
                }
                else
                {
                    SupplySystemsComboBox.IsEnabled = false;
                    SupplySystemsLabel.IsEnabled = false;
                }
            }
            else
            {
                SupplySystemsComboBox.IsEnabled = false;
                SupplySystemsLabel.IsEnabled = false;
            }

            if (extractSystems.Count > 0)
            {
                ExtractSystemsComboBox.ItemsSource = extractSystems.ToList().Select((KeyValuePair<int, string> name) => name.Value);
                ExtractSystemsComboBox.SelectedIndex = 0;
            }
            else
            {
                ExtractSystemsComboBox.IsEnabled = false;
                ExtractSystemsLabel.IsEnabled = false;
            }

            // Bottom is derived as top minus hood height; e.g. a hood height of 600 gives top 2500
            // and bottom 1900.
            TopOffset = 2500;
            BottomOffset = TopOffset - hoodHeight;
            TopOffsetTextBox.Text = TopOffset.ToString();
            BottomOffsetTextBox.Text = BottomOffset.ToString();
            var random = new Random();
            // The upper bound of Random.Next is exclusive, so the suffix runs from 10000 to 99999
            // and always has five digits.
            UserCode = "CLH" + random.Next(10000, 100000);
            UserCodeTextBox.Text = UserCode;
            Description = description;
            DescriptionTextBox.Text = Description;
            // Sets the OK button state to match the seeded text before any edit.
            ButtonOKHandler();
        }

        public Dictionary<int, string> SupplySystems { get; private set; }
        public Dictionary<int, string> ExhaustSystems { get; private set; }
        /// <summary>
        /// Set only by the supply selection handler, so it stays 0 while the supply list is
        /// disabled and nothing is selected.
        /// </summary>
        public int SupplySystemId { get; private set; }
        public int ExhaustSystemId { get; private set; }
        public string UserCode { get; private set; }
        public string Description { get; private set; }
        public int HoodHeight { get; private set; }
        public int TopOffset { get; private set; }
        public int BottomOffset { get; private set; }

        private void ButtonOkClick(object sender, RoutedEventArgs e)
        {
            ExitDialogWithOk();
        }

        private void ButtonCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void UserCodeTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDownHandler(e);
        }

        private void DescriptionTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDownHandler(e);
        }

        private void TopOffsetTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDownHandler(e);
        }

        private void BottomOffsetTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDownHandler(e);
        }

        /// <summary>
        /// Shared by the OK button and the Return key.
        /// </summary>
        private void ExitDialogWithOk()
        {
            DialogResult = true;
            Close();
        }

        private void ButtonOKHandler()
        {
            // The parsed values are used only as a check here and are then discarded.
            var checkTop = 0;
            var checkBottom = 0;
            // E.g. the user code "CLH1" (four characters) or a top offset of "25a" disables OK.
            if (UserCodeTextBox.Text.Length >= minUserCodeLength
                && int.TryParse(TopOffsetTextBox.Text, out checkTop)
                && int.TryParse(BottomOffsetTextBox.Text, out checkBottom))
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
            if (e.Key == Key.Return && ButtonOk.IsEnabled)
            {
                ExitDialogWithOk();
            }
        }

        private void UserCodeTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // UserCode follows the text even when it is too short; only the OK check enforces the
            // length.
            UserCode = UserCodeTextBox.Text;
            ButtonOKHandler();
        }
        private void TopOffsetTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // Unparseable text leaves both offsets unchanged, so the properties keep the last
            // valid pair while OK is disabled. E.g. top 3000 with height 600 rewrites bottom as
            // 2400.
            if (int.TryParse(TopOffsetTextBox.Text, out var parsed))
            {
                TopOffset = parsed;
                BottomOffset = TopOffset - HoodHeight;
                BottomOffsetTextBox.Text = BottomOffset.ToString();
            }

            ButtonOKHandler();
        }

        private void BottomOffsetTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (int.TryParse(BottomOffsetTextBox.Text, out var parsed))
            {
                BottomOffset = parsed;
                // Mirror of the top handler: bottom 1900 with height 600 rewrites top as 2500.
                TopOffset = BottomOffset + HoodHeight;
                TopOffsetTextBox.Text = TopOffset.ToString();
            }

            ButtonOKHandler();
        }



        private void SupplySystemsComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedSystem = SupplySystemsComboBox.SelectedValue.ToString();
            // SelectedValue is the displayed name; with no matching value FirstOrDefault returns
            // the default pair, whose key is 0.
            SupplySystemId = SupplySystems.FirstOrDefault(system => system.Value == selectedSystem).Key;
        }

        private void ExtractSystemsComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedSystem = ExtractSystemsComboBox.SelectedValue.ToString();
            ExhaustSystemId = ExhaustSystems.FirstOrDefault(system => system.Value == selectedSystem).Key;
        }

        private void DescriptionTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // Unlike the user code and offsets, the description has no check and does not affect
            // the OK button.
            Description = DescriptionTextBox.Text;
        }
    }
}
