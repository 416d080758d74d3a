/*
 * Lets the user pick an air device in a web selector window and returns it, or null when nothing
 * is picked or the data fails the checks. The selector window is static, so it is created once per
 * process and reused; its URL is built only on that first call. The XML the page returns is
 * deserialized into an AirDevice and checked, and a second dialog then sets the user code and air
 * flow on the selected variant. Any exception on the way ends in the same error message box and a
 * null result.
 */
using System;
using System.Windows;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.UI;

namespace BelviLix.Plugins.Brinevan.ConnectionModule
{
    public class BrinevanConnectionModule : VentilationDIMSwConnectionModule
    {
        /// <summary>
        /// Shared across calls so the browser page and window survive between insert operations.
        /// </summary>
        private static BrinevanView tuiskuXView;

        public override AirDevice StartInsertOperation(string platformId, Version pluginVersion,
            string applicationName)
        {
            try
            {
                string tuUrl = string.Empty;
                if (tuiskuXView == null)
                {
                    tuUrl = GenerateTuiskuxUrl(platformId, pluginVersion);
                    tuiskuXView = new BrinevanView(pluginVersion, applicationName, tuUrl);
                }
                // Cleared before each showing so XML from an earlier run is not taken as this
                // run's result when the user closes without picking a product.
                tuiskuXView.TuiskuXOutput = string.Empty;

                tuiskuXView.OpenUrl();
                tuiskuXView.ShowDialog();
                if (string.IsNullOrEmpty(tuiskuXView.TuiskuXOutput) == false)
                {
                    AirDevice device = XmlSerializeUtils.DeserializeObject<AirDevice>(tuiskuXView.TuiskuXOutput);

                    // The device needs an "ALL" product code, "ALL" web link and selected variant,
                    // and either device-level dimension data or Supply or Extract data on every
                    // variant. A null list inside also throws here and reaches the catch.
                    if (!(device != null && 
                        device.ProductCodes.Exists(prodCode => prodCode.Area == "ALL") &&
                        device.WebLinks != null &&
                        device.WebLinks.Exists(webLink => webLink.MarketArea == "ALL") &&
                        device.Variants.Exists(variant => variant.Selected == "1") &&
                        device.Variants.Exists(variant => variant.ProductCodes.Exists(prodCode => prodCode.Area == "ALL")) &&
                        (device.AirDeviceDimData != null ||
                        device.Variants.TrueForAll(variant =>
                            variant.AirDeviceDimData != null &&
                            (variant.AirDeviceDimData.Function == FunctionType.Supply || variant.AirDeviceDimData.Function == FunctionType.Extract)))))
                    {
                        throw new Exception();
                    }

                    // Cannot be -1 because the check above required a selected variant; with
                    // several, the first one wins.
                    int selectedVariantIndex = device.Variants.FindIndex(variant => variant.Selected == "1");
                    InsertDialog insertDialog = new InsertDialog(applicationName, device.CreateRandomUserCode("AirD"), device.Variants[selectedVariantIndex].AirFlow);

                    // Cancelling this dialog gives a null result without any message.
                    if (insertDialog.ShowDialog() == true)
                    {
                        device.Variants[selectedVariantIndex].UserCode = insertDialog.UserCode;
                        device.Variants[selectedVariantIndex].AirFlow = insertDialog.AirFlow;
                        return device;
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Incorrect air device data.", "Air device insert operation", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            return null;
        }

        /// <summary>
        /// Version 1.2.3 yields plugin_ver=010203; a part of 100 or more keeps all its digits, so
        /// the field grows longer.
        /// </summary>
        private string GenerateTuiskuxUrl(string pd, Version pluginVer)
        {
            string protocol = "https://";
            string urlServer = "selector.example/search.xhtml";
            string address = protocol + urlServer;
            address +=
                $"?Plugin={pd}" +
                $"&plugin_ver=" +
                $"{pluginVer.Major.ToString().PadLeft(2, '0')}" +
                $"{pluginVer.Minor.ToString().PadLeft(2, '0')}" +
                $"{pluginVer.Build.ToString().PadLeft(2, '0')}";
            return address;
        }
    }
}
