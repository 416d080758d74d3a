using System.Collections.Generic;
using System.Windows;

namespace BelviLix.Plugins.UI
{
    /// <summary>
    /// The dialog for selecting the heating systems in case a DIM
    /// object is fixed with multiple systems.
    /// </summary>
    public partial class SystemSelectionDialogRevit : Window
    {
        /// <summary>
        /// Supply and return lists are bound to separate combos, so the same system may be picked
        /// for both.
        /// </summary>
        public SystemSelectionDialogRevit(string applicationName, List<BelviLixProjectSystem> heatingSystemsSupply, List<BelviLixProjectSystem> heatingSystemsReturn)
        {
            InitializeComponent();
            Title = $"{applicationName} - System selection";
            HeatingSystemsSupplyCombo.ItemsSource = heatingSystemsSupply;
            HeatingSystemsReturnCombo.ItemsSource = heatingSystemsReturn;
        }

        /// <summary>
        /// Gets the heating supply circuit system id.
        /// </summary>
        public string SupplySystemId { get; private set; }

        /// <summary>
        /// Gets the heating return circuit system id.
        /// </summary>
        public string ReturnSystemId { get; private set; }

        private void BtnOKClick(object sender, RoutedEventArgs e)
        {
            // Both combos must have a selection; choosing one and pressing OK shows the message
            // and keeps the dialog open.
            if (HeatingSystemsSupplyCombo.SelectedIndex >= 0 && HeatingSystemsReturnCombo.SelectedIndex >= 0) {
                // Each id is set independently, so a non-matching item leaves that id null while
                // DialogResult is still true.
                if (HeatingSystemsSupplyCombo.SelectedItem is BelviLixProjectSystem belviLixSysSupply)
                {
                    SupplySystemId = belviLixSysSupply.ID;
                }

                if (HeatingSystemsReturnCombo.SelectedItem is BelviLixProjectSystem belviLixSysReturn)
                {
                    ReturnSystemId = belviLixSysReturn.ID;
                }
                DialogResult = true;
                Close();
            }
            else
            {
                MessageBox.Show("Please the select the supply and return systems first.", "Systems for the primary circuit");
            }
        }

        /// <summary>
        /// No DialogResult is set, so ShowDialog returns false and both ids stay null.
        /// </summary>
        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
