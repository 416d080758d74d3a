/*
 * Shows a list of shunt technical data items with a customer logo and lets the user copy them to
 * the clipboard. The constructor and the copy handler both test whether every item's Count is
 * empty. If so, the grid's first column is collapsed and the copied text has only Item and Value
 * columns; otherwise a Count column is included in both.
 */
using BelviLix.Plugins.Models.Shunt;
using BrivoLin.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace BelviLix.Plugins.UI
{
    /// <summary>
    /// The dialog for viewing the technical data.
    /// </summary>
    public partial class ViewDataDialog : Window
    {
        public ViewDataDialog(string applicationName, System.Drawing.Image customerLogo, List<ProductInfoItem> productInfoList)
        {
            InitializeComponent();
            Title = $"{applicationName} - Shunt technical data";
            ProductInfoList = productInfoList;
            listView.ItemsSource = ProductInfoList;

            // Hide count column in case there is no count
            if (ProductInfoList.All(i => i.Count == string.Empty))
            {
                // Width 0 hides the column while keeping it in the view; nothing changes if the
                // view is not a GridView.
                if (listView.View is GridView gridView)
                {
                    gridView.Columns[0].Width = 0;
                }
            }
            var converter = new ImageToImageSource();
            // The converter turns the System.Drawing image into a WPF image source; a result of
            // any other type becomes null through as.
            CustomerLogo.Source = converter.Convert(customerLogo, null, null, null) as System.Windows.Media.ImageSource;
        }

        /// <summary>
        /// Gets the automatic technical data list.
        /// </summary>
        public List<ProductInfoItem> ProductInfoList { get; private set; }

        private void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CopyToClipboardBtnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var sb = new StringBuilder();
                var rowFormat = "{0}\t{1}\r\n"; // tab delimited, will paste well in excel
                // An empty list also passes this test, so only the "Item" and "Value" header row
                // is copied.
                if (ProductInfoList.All(i => i.Count == string.Empty))
                {
                    sb.AppendFormat(rowFormat, "Item", "Value");
                    foreach (var item in ProductInfoList)
                    {
                        sb.AppendFormat(rowFormat, item.Item, item.Value);
                    }
                }
                else
                {
                    rowFormat = "{0}\t{1}\t{2}\r\n"; // tab delimited, will paste well in excel
                    sb.AppendFormat(rowFormat, "Count", "Item", "Value");
                    foreach (var item in ProductInfoList)
                    {
                        // For example Count "2", Item "Valve" and Value "DN20" give the row
                        // "2\tValve\tDN20" followed by CRLF.
                        sb.AppendFormat(rowFormat, item.Count, item.Item, item.Value);
                    }
                }
                Clipboard.SetText(sb.ToString());
                MessageBox.Show("Data copied to clipboard.", "Copy to clipboard", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                // Any exception while building the text or setting the clipboard is reported here
                // instead of propagating.
                MessageBox.Show(ex.Message, "Copy to clipboard", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
