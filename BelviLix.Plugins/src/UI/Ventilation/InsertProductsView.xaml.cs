/*
 * Code-behind for the insert dialog: it binds the view model's product rows and reports the user's
 * choice through DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using BelviLix.Plugins.UI.ViewModels;
using static BelviLix.Plugins.Models.CustomerData;
using BelviLix.Plugins.UI.Properties;

namespace BelviLix.Plugins.UI.Ventilation
{
    public partial class InsertProductsView
    {
        public InsertProductsView(InsertProductsViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
            // This comes after InitializeComponent because ProductList exists only once the XAML
            // has loaded.
            ProductList.ItemsSource = viewModel.ProductModels;
            Title = CustomerSpecificData.ApplicationName + " - " + Properties.Resources.InsertProductsViewTitleText;
        }

        private void Insert_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// DialogResult is left unset, so a caller using ShowDialog gets false.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
