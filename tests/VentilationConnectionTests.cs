using System;
using System.Linq;
using BelviLix.Plugins;
using BelviLix.Plugins.CalteRia.ConnectionModule;
using BelviLix.Plugins.Models.Ventilation;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// The ventilation sizing connections (008, 013). Their pages run in WPF windows and their
    /// starts set customer data (WPF colours), so those are compiled, not run; what the sizing
    /// connection makes of the XML a page hands to InsertProduct runs.
    /// </summary>
    public class VentilationConnectionTests
    {
        [Fact]
        public void ThePageSilencerXmlBecomesASilencerAndOtherXmlIsRefused()
        {
            string pageXml = new TestBench().GenerateDummySilencerXML();

            Silencer silencer = XmlSerializeUtils.DeserializeObject<Silencer>(pageXml);
            Assert.Equal(new object[] { "dSilencerType", "CWT", "LFIK-1-1200" },
                new object[] { silencer.Class, silencer.UserCode, silencer.ProductCodes.Single().Value });
            AirDeviceVariant variant = silencer.Variants.Single();
            Assert.Equal("LFIK-1-400-1700-1200-1", variant.ProductCodes.Single().Value);
            Assert.Equal(500, variant.AirFlow);

            Assert.Throws<InvalidOperationException>(() => XmlSerializeUtils.DeserializeObject<Silencer>("<air_device />"));
        }
    }
}
