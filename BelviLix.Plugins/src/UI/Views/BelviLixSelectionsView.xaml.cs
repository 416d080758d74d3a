using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelviLix.Plugins.ViewModels;

namespace BelviLix.Plugins.UI.Views
{
    /// <summary>
    /// Interaction logic for BelviLixSelectionsView.xaml
    /// </summary>
    public partial class BelviLixSelectionsView : UserControl
    {
        public BelviLixSelectionsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If soft filter is a existing Ahu system and the combobox looses focus when combobox value is changed and
        /// then it is set as SelectedItem
        /// </summary>
        private void MCSystemCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
                        // Only the combobox in the currently selected grid row is acted on;
                        // without a selected row nothing happens.
                        var currData = gridAhuSystems.SelectedItem as SystemSelectionViewModel;

            if (currData != null)
            {
                // AHU systems are left alone because that component cannot add new systems.
                if (currData.IsAhusSystem == false) //Check if soft filter is an existing Ahu system (In AHUs component there is no possibility to add new systems)
                {
                    var combobox = sender as ComboBox;
                    // Gives null if the selected item is not a BelviLixProjectSystem.
                    var sortedAHU = combobox.SelectedItem as BelviLixProjectSystem;
                    
                    // Every disabled combobox in the grid that offers the same system is moved to
                    // it, as those cannot be changed by the user.
                    foreach (ComboBox comboitem in Utils.FindVisualChildren<ComboBox>(gridAhuSystems))
                    {
                        if (comboitem.Items.OfType<BelviLixProjectSystem>().ToList().Contains(sortedAHU) && !comboitem.IsEnabled)
                        {
                            //All type system combobox are not enabled anymore because soft filter is activated so can not set these comboboxes directly, need to do when combobox loses focus.
                            comboitem.SelectedItem = sortedAHU;
                        }
                    }
                }
            }
        }
    }
}
