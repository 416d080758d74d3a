using System.Collections.Generic;
using System.Windows;

namespace BelviLix.Plugins.UI
{
    /// <summary>
    /// The dialog for selecting the heating system in case a DIM
    /// object is fixed with multiple systems.
    /// </summary>
    public partial class SystemSelectionDialog : Window
    {
        /// <summary>
        /// The list is bound as given, so the combo shows each system's ToString text.
        /// </summary>
        public SystemSelectionDialog(string applicationName, List<BelviLixProjectSystem> heatingSystems)
        {
            InitializeComponent();
            Title = $"{applicationName} - System selection";
            BelviLixHeatingSystemsCombo.ItemsSource = heatingSystems;
        }

        /// <summary>
        /// Gets the supply and return system id.
        /// </summary>
        public string SupplyAndReturnSystemId { get; private set; }

        private void BtnOKClick(object sender, RoutedEventArgs e)
        {
            // OK is refused only when nothing is selected; a selected item that is not a
            // BelviLixProjectSystem still closes with DialogResult true and leaves
            // SupplyAndReturnSystemId null.
            if (BelviLixHeatingSystemsCombo.SelectedIndex >= 0) {
                if (BelviLixHeatingSystemsCombo.SelectedItem is BelviLixProjectSystem belviLixSystem)
                {
                    SupplyAndReturnSystemId = belviLixSystem.ID;
                }
                DialogResult = true;
                Close();
            } else {
                MessageBox.Show("Please the select BelviLix system first.", "System for primary circuit");
            }
        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false, as the IsCancel
        /// button and the window close box also do.
        /// </summary>
        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
