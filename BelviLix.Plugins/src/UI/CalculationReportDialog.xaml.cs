/*
 * Shows calculation report rows in a list under a customer logo, and lets the user rebuild the
 * list once through the DrawingUpdater callback passed to the constructor. The update button
 * replaces the list's items with the callback's result, disables itself and relabels the other
 * button OK; that button only closes the window.
 */
using static BelviLix.Plugins.UI.ShuntApplication;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BelviLix.Plugins.UI
{
    /// <summary>
    /// Interaction logic for CalculationReportDialog.xaml
    /// </summary>
    public partial class CalculationReportDialog : Window
    {
        /// <summary>
        /// Callback kept from the constructor; each call's return value becomes the list's new
        /// items source.
        /// </summary>
        private DrawingUpdater drawingUpdater;

        public CalculationReportDialog(string applicationName_, System.Drawing.Image customerLogo_, List<CalculationReportItem> calcReportList_, DrawingUpdater drawingUpdater_)
        {
            InitializeComponent();
            Title = applicationName_ + " - Calculation report";
            listView.ItemsSource = calcReportList_;
            drawingUpdater = drawingUpdater_;

            BrivoLin.Converters.ImageToImageSource converter = new BrivoLin.Converters.ImageToImageSource();
            // Target type, parameter and culture are passed as null, and the result is cast with
            // as, so a result that is not an ImageSource leaves the logo empty.
            CustomerLogo.Source = converter.Convert(customerLogo_, null, null, null) as System.Windows.Media.ImageSource;
        }

        private void UpdateDrawingBtnClick(object sender, RoutedEventArgs e)
        {
            listView.ItemsSource = drawingUpdater();
            listView.Items.Refresh();
            // Disabling the button limits the rebuild to one run per dialog.
            UpdateDrawingBtn.IsEnabled = false;
            OKCancelBtn.Content = "OK";
        }

        private void OKCancelBtnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }

    /// <summary>
    /// One report row shown by the list view; every field is a plain string.
    /// </summary>
    public class CalculationReportItem
    {
        public string ProductCode { get; set; }
        public string UserCode { get; set; }
        public string CalcStatus { get; set; }
        public string OperType { get; set; }
        public string UpdateStatus { get; set; }

    }
}
