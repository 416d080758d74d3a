/*
 * Exercises the web sizing view models and the shunt sizing input builder. It covers the form data
 * posted for an air handling unit and for an air device, and the Download command that polls a
 * local HTTP server for the result page. It also covers the XML input generated from the primary
 * and secondary circuits. The thread culture is switched for some calls and restored in finally
 * blocks, so later tests keep the original culture.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using BelviLix.Plugins;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.UI;
using BelviLix.Plugins.ViewModels;
using BelviLix.Tests.Helpers;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// The parts of the plug-in framework (006) that name no WPF type: the web sizing connector's
    /// request and result, and the shunt sizing input. Flows that go through CustomerData, AHU
    /// or space models or a window are compiled, not run (WPF types).
    /// </summary>
    public class PluginFrameworkTests
    {
        [Fact]
        public void WebConnectorPostsTheSizingRequestAndWaitsForTheResult()
        {
            // The client id in each post ends with the installed application version, so the
            // expected strings are built from it.
            string version = InstallationInfo.GetInstance().GetApplicationVersion().ToString();
            var ahu = new WebApplicationViewModel("Plugin", false)
            {
                PostAction = "new", AirFlowSupply_ls = "1200", PressureDropExhaust_Pa = "80", SessionID = "S1", SpecialName = "X", SpecialValue = "Y",
            };
            // Fields come out in a fixed order, and the special name and value pair is appended
            // last as X=Y.
            Assert.Equal("M=new&AFS=1200&PDH=80&SID=S1&CID=MP" + version + "&X=Y", Encoding.UTF8.GetString(ahu.GetPostData()));
            var device = new DeviceWebApplicationViewModel("Plugin", true) { ShapeID = "0", Diameter_mm = "125", AirFlow_ls = "35", Sound_dB = "40 42.5" };
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE, 42.5 must still post with a dot. The two sound values, separated by a
            // space, become the LW63 and LW125 fields.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            string devicePost;
            try
            {
                devicePost = Encoding.UTF8.GetString(device.GetPostData());
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.StartsWith("CON=0&DMM=125&AF=35&LW63=40&LW125=42.5", devicePost);
            // Passing true to the device view model gives a different client id prefix from the
            // unit's MP.
            Assert.Contains("CID=Revit" + version, devicePost);

            using (var server = new LocalHttpServer())
            {
                // The result is fetched, and Continue enabled, only once the page has written it.
                ahu.DownloadUri = server.BaseUrl + "S1.xml";
                // CanExecute itself tries to fetch the result. Before the file exists it is false
                // and Execute throws; after Add it is true and DownloadingResults holds the body.
                Assert.False(ahu.Download.CanExecute(null));
                Assert.Throws<Exception>(() => ahu.Download.Execute(null));
                server.Add("S1.xml", "<Project><SFP>1</SFP></Project>");
                Assert.True(ahu.Download.CanExecute(null));
                Assert.Equal("<Project><SFP>1</SFP></Project>", ahu.DownloadingResults);
                // Pointing the command at an absent file turns it off again.
                ahu.DownloadUri = server.BaseUrl + "S9.xml";
                Assert.False(ahu.Download.CanExecute(null));

                device.DownloadUri = server.BaseUrl + "S2.xml";
                server.Add("S2.xml", "<Project />");
                // For a device an empty Project element is not enough. The result needs a
                // ProductCode before the command is enabled.
                Assert.False(device.Download.CanExecute(null));
                server.Add("S2.xml", "<Project><ProductCode>P</ProductCode></Project>");
                Assert.True(device.Download.CanExecute(null));
            }
        }

        /// <summary>
        /// Minimal subclass whose three operations return null, used only to reach
        /// GenerateInputXml.
        /// </summary>
        private class SizingConnection : ShuntDimSwConnectionModule
        {
            public override Shunt StartInsertOperation(Version pluginVersion, string applicationName, PrimaryCircuit primCircuit, SecondaryCircuit secCircuit) => null;

            public override Shunt StartUpdateOperation(Version pluginVersion, string applicationName, Shunt shunt) => null;

            public override List<Shunt> StartRecalculateOperation(Version pluginVersion, string applicationName, Shunts shunts, ref int resCode, ref string resMsg) => null;
        }

        [Fact]
        public void ShuntSizingInputCarriesTheCircuitsInInvariantCulture()
        {
            var prim = new PrimaryCircuit { TempSupply = "70", TempReturn = "40", Flow_ls = 0.25 };
            var sec = new SecondaryCircuit { TempSupply = "55", TempReturn = "45", Flow_ls = 1.5, PressureDrop_pa = 12000 };
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fi-FI");
            try
            {
                // plugin_ver packs 2.5.7 as 2·10000 + 5·100 + 7 = 20507.
                XElement input = XElement.Parse(new SizingConnection().GenerateInputXml(new Version(2, 5, 7), prim, sec));
                Assert.Equal("20507", (string)input.Element("plugin_ver"));
                // fi-FI uses a decimal comma, so the values 0.25 and 1.5 show that the numbers are
                // written in invariant culture.
                Assert.Equal("0.25", (string)input.Element("prim_flow_ls"));
                Assert.Equal("1.5", (string)input.Element("sec_flow_ls"));
                Assert.Equal("12000", (string)input.Element("sec_dp_pa"));
                // The overload without a version returns only the input_params fragment, and that
                // fragment has no primary flow element.
                string fragment = new SizingConnection().GenerateInputXml(prim, sec);
                Assert.StartsWith("<input_params><prim_temp_sup_c>70</prim_temp_sup_c>", fragment);
                Assert.Null(XElement.Parse(fragment).Element("prim_flow_ls"));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
