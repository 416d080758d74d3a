using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Products.AutoCAD;
using BelviLix.Plugins.Products.AutoCAD.Ventilation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BelviLix.Plugins.CalteRia.ConnectionModule
{
    /// <summary>
    /// Entry point AutoCAD loads through IExtensionApplication; the shared command logic lives in
    /// VentilationACADApplication, and this class supplies the supplier's connection module,
    /// branding and sizing page, command names and ribbon buttons.
    /// </summary>
    public class CalteRiaVentilationApplication : VentilationACADApplication, IExtensionApplication
    {
        private const string AppPluginName = "CalteRia BelviLix Plugin for AutoCAD";
        private const string WebApplicationUrl = "https://dimensio.example";

        // Buttons command IDs
        private const string BelviLixPluginCmdInsertRoofHood = "CAL_ROOFHOOD";
        private const string BelviLixPluginCmdInsertSilencer = "CAL_SILENCER";

        public CalteRiaVentilationApplication() : base(AppPluginName, null)
        {
            VentilationConnModule = new DimensioConnectionModule();
            PluginVersion = GetAssemblyPluginVersion();
            AppName = GetAssemblyTitle();

            CustomerData = CustomerData.CreateCustomerData("CalteRia", AppPluginName);
            CustomerData.XRecordApplicationName = AppPluginName;
            CustomerData.ApplicationName = AppName;
            // The sizing connection builds its page addresses on this one.
            CustomerData.WebApplicationUrl = WebApplicationUrl;
            // The product database the package insert opens, and no application filter on its look-ups.
            CustomerData.QpdDBFilename = Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "*.qpd").FirstOrDefault();
            CustomerData.QPDExcludeApplicationValue = string.Empty;
        }

        public Version PluginVersion { get; set; }
        public string AppName { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            CreateRibbonPanel(new List<RibbonCommandData>
            {
                new RibbonCommandData(
                    BelviLixPluginCmdInsertRoofHood,
                    "Insert roof hood package",
                    "Insert a roof hood with its inlet to BelviLix project\r\nfrom the Dimensio sizing service.",
                    "Command inserts a roof hood package",
                    null, null, null),
                new RibbonCommandData(
                    BelviLixPluginCmdInsertSilencer,
                    "Insert silencer",
                    "Insert a silencer sized for the selected duct\r\nto BelviLix project from the Dimensio sizing service.",
                    "Command inserts a silencer",
                    null, null, null)
            });
        }

        void IExtensionApplication.Terminate()
        {
        }

        /// <summary>
        /// The package's exhaust and outdoor systems are chosen from the project's ventilation
        /// systems.
        /// </summary>
        [CommandMethod(BelviLixPluginCmdInsertRoofHood, CommandFlags.Session)]
        public void CommandInsertRoofHood()
        {
            CommandInsertRoofHoodPackage(PluginVersion, GetBelviLixSystemsWithName("ventilation"));
        }

        [CommandMethod(BelviLixPluginCmdInsertSilencer, CommandFlags.Session)]
        public void CommandInsertSilencerUnit()
        {
            CommandInsertSilencer(PluginVersion);
        }
    }
}
