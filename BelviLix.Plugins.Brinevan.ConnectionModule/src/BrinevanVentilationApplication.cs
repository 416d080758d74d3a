/*
 * AutoCAD entry point for the Brinevan plug-in. The constructor sets the connection module,
 * plug-in version, title and customer data before AutoCAD calls Initialize. Initialize runs the
 * base set-up and then adds a ribbon panel with one button. That button sends BRI_INSERT, which
 * runs the shared insert logic with the plug-in version.
 */
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Products.AutoCAD;
using BelviLix.Plugins.Products.AutoCAD.Ventilation;
using System;
using System.Collections.Generic;

namespace BelviLix.Plugins.Brinevan.ConnectionModule
{
    /// <summary>
    /// Entry point AutoCAD loads through IExtensionApplication; the shared command logic lives in
    /// VentilationACADApplication, and this class supplies the supplier's connection module,
    /// branding, command name and ribbon button.
    /// </summary>
    public class BrinevanVentilationApplication : VentilationACADApplication, IExtensionApplication
    {
        private const string AppPluginName = "Brinevan BelviLix Plugin for AutoCAD";

        // Buttons command IDs
        private const string BelviLixPluginCmdInsert = "BRI_INSERT";

        public BrinevanVentilationApplication() : base(AppPluginName, null)
        {
            VentilationConnModule = new BrinevanConnectionModule();
            PluginVersion = GetAssemblyPluginVersion();
            AppName = GetAssemblyTitle();

            CustomerData = CustomerData.CreateCustomerData("Brinevan", AppPluginName);
            // The plug-in name also keys the data stored on drawing parts, so changing it means
            // parts stored under the old name are no longer found.
            CustomerData.XRecordApplicationName = AppPluginName;
            CustomerData.ApplicationName = AppName;
        }

        public Version PluginVersion { get; set; }
        public string AppName { get; set; }

        public override void Initialize()
        {
            // Base set-up runs first; the single button, without images, sends the same command
            // name that the CommandMethod below registers.
            base.Initialize();
            CreateRibbonPanel(new List<RibbonCommandData>
            {
                new RibbonCommandData(
                    BelviLixPluginCmdInsert,
                    "Insert air device",
                    "Insert a new air device to BelviLix project\r\nfrom the Brinevan product selector.",
                    "Command inserts a new air device",
                    null, null, null)
            });
        }

        void IExtensionApplication.Terminate()
        {
        }

        /// <summary>
        /// Session flag runs the command in the application context rather than inside one
        /// document's command.
        /// </summary>
        [CommandMethod(BelviLixPluginCmdInsert, CommandFlags.Session)]
        public void CommandInsertAirDevice()
        {
            CommandInsert(PluginVersion);
        }
    }
}
