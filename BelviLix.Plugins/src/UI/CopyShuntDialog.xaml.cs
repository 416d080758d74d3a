/*
 * Lets the user pick secondary supply and return systems and enter a user code for a copied shunt,
 * and exposes the chosen system IDs and code through read-only properties once the dialog closes
 * with OK. The constructor preselects each combo box by matching the given system names against
 * item ToString, falls back to index 0, and shows the current values in labels. When the second
 * system collection is null or empty, the return row is hidden and the window shrinks, leaving a
 * single secondary system choice. Read the Selected properties only after DialogResult is true,
 * since they stay null otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BelviLix.Plugins.UI
{
    /// <summary>
    /// Interaction logic for CopyShuntDialog.xaml
    /// </summary>
    public partial class CopyShuntDialog : Window
    {
        /// <summary>
        /// Set before InitializeComponent so that HiddenRowHeight already returns the right value
        /// while the window is being built.
        /// </summary>
        private readonly bool isHiddenRow;

        public CopyShuntDialog(string applicationName, string system1Name, string system2Name, IEnumerable<BelviLixProjectSystem> systems1, IReadOnlyCollection<BelviLixProjectSystem> systems2, string userCode, string newUserCode)
        {
            isHiddenRow = (systems2 == null || systems2.Count == 0);
            InitializeComponent();

            // Stays 0 when no item matches; e.g. items "A","B" with system1Name "B" gives 1, with
            // "C" gives 0.
            var selected1 = 0;
            var selected1List = systems1.ToList();
            for (var i = 0; i < selected1List.Count; i++)
            {
                if (system1Name == selected1List[i].ToString())
                {
                    selected1 = i;
                    break;
                }
            }
            var selected2 = 0;
            // systems2 may be null; the loop condition then skips matching and selected2 stays 0.
            var selected2List = systems2?.ToList();
            for (var i = 0; selected2List !=null && i < selected2List.Count; i++)
            {
                if (system2Name == selected2List[i].ToString())
                {
                    selected2 = i;
                    break;
                }
            }
            Title = applicationName + " - Copy shunt";
            // The combo boxes bind the original sequences, and the indexes found in the copied
            // lists are applied to them.
            ComboBoxSecSystemSupply.ItemsSource = systems1;
            ComboBoxSecSystemReturn.ItemsSource = systems2;
            ComboBoxSecSystemSupply.SelectedIndex = selected1;
            ComboBoxSecSystemReturn.SelectedIndex = selected2;
            
            // Labels are cleared first so that a null or empty argument leaves its field blank.
            ValueSelectedUserCode.Content = string.Empty;
            ValueSelectedSupply.Content = string.Empty;
            ValueSelectedReturn.Content = string.Empty;
            TextBoxUserCode.Text = string.Empty;
            if (!string.IsNullOrEmpty(userCode))
            {
                ValueSelectedUserCode.Content = userCode;
            }
            if (!string.IsNullOrEmpty(system1Name))
            {
                ValueSelectedSupply.Content = system1Name;
            }
            if (!string.IsNullOrEmpty(system2Name))
            {
                ValueSelectedReturn.Content = system2Name;
            }
            if (!string.IsNullOrEmpty(newUserCode))
            {
                TextBoxUserCode.Text = newUserCode;
            }

            if (isHiddenRow)
            {
                // Shrinks the window by a fixed amount and hides the return controls; both supply
                // labels are renamed because only one system is left to choose.
                Height -= 50;
                LabelSelectedReturn.Visibility = Visibility.Hidden;
                ValueSelectedReturn.Visibility = Visibility.Hidden;
                LabelSelectedSupply.Content = "Secondary system";
                ComboBoxSecSystemReturn.Visibility = Visibility.Hidden;
                LabelSecSystemReturn.Visibility = Visibility.Hidden;
                LabelSecSystemSupply.Content = "Secondary system";
            }
        }

        /// <summary>
        /// Zero height when the return row is hidden, otherwise a star share of the remaining
        /// space; nothing here raises a change notification, so the value is fixed at construction.
        /// </summary>
        public GridLength HiddenRowHeight => isHiddenRow ? new GridLength(0) : new GridLength(1, GridUnitType.Star);

        public string SelectedSecSupCircuitSystemID { get; private set; }

        public string SelectedSecRetCircuitSystemID { get; private set; }

        public string SelectedUserCode { get; private set; }

        private void ButtonOkClick(object sender, RoutedEventArgs e)
        {
            // With no supply selection or an empty user code, OK does nothing and the dialog stays
            // open without any message.
            if (ComboBoxSecSystemSupply.SelectedIndex < 0 || string.IsNullOrEmpty(TextBoxUserCode.Text))
            {
                return;
            }
            if (ComboBoxSecSystemSupply.SelectedItem is BelviLixProjectSystem supSystem)
            {
                SelectedSecSupCircuitSystemID = supSystem.ID;
            }
            if (ComboBoxSecSystemReturn.SelectedItem is BelviLixProjectSystem retSystem)
            {
                // Set only when a return item is selected; in the hidden-row case it stays null.
                SelectedSecRetCircuitSystemID = retSystem.ID;
            }
            // The code is taken exactly as typed, without trimming.
            SelectedUserCode = TextBoxUserCode.Text;
            DialogResult = true;
            Close();
        }

        private void ButtonCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
