/*
 * Registers six shunt-unit commands for AutoCAD and a ribbon panel whose buttons launch them, with
 * Siemens-specific setup layered on the shared shunt application base class. The constructor fills
 * the inherited connection module and customer data and reads version and title from the assembly.
 * All of that happens before AutoCAD calls Initialize, which builds the ribbon. Each command
 * handler only forwards to a base-class command with a prompt string, and insert, update and
 * recalculate also receive the plugin version.
 */
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Products.AutoCAD;
using BelviLix.Plugins.Products.AutoCAD.Shunt;
using BelviLix.Plugins.Siemens.CM;
using BelviLix.Plugins.UI;
using System;
using System.Collections.Generic;

namespace BelviLix.Plugins.AutoCAD.Siemens
{
    /// <summary>
    /// Implementing IExtensionApplication lets AutoCAD call Initialize when the assembly loads and
    /// Terminate when it unloads.
    /// </summary>
    public class SiemensShuntApplication : ShuntACADApplication, IExtensionApplication
    {
        private const string AppPluginName = "Siemens BelviLix Plugin for AutoCAD";
        private const string DimensionApp = "belreNia";

        // Buttons command IDs
        private const string BelviLixPluginCmdInsert = "SIE_INSERT";
        /// <summary>
        /// Each ID is used twice, in a CommandMethod attribute and in a ribbon button definition,
        /// so the typed command and its button run the same handler; renaming one value changes
        /// both.
        /// </summary>
        private const string BelviLixPluginCmdCopy = "SIE_COPY";
        private const string BelviLixPluginCmdUpdate = "SIE_UPDATE";
        private const string BelviLixPluginCmdRecalculate = "SIE_RECALC";
        private const string BelviLixPluginCmdMirror = "SIE_MIRROR";
        private const string BelviLixPluginCmdViewData = "SIE_VIEW";

        /// <summary>
        /// The base receives the same plugin name that is later used for the customer data and its
        /// XRecord application name.
        /// </summary>
        public SiemensShuntApplication() : base(AppPluginName, "BelviLix.Plugins.AutoCAD.Siemens.dll.log4net")
        {
            // Assigns the Siemens connection module to the inherited ShuntConnModule property
            // before any command can run.
            ShuntConnModule = new SiemensCM();
            // PluginVersion is read once here and then passed to the insert, update and
            // recalculate commands.
            PluginVersion = GetAssemblyPluginVersion();
            AppName = GetAssemblyTitle();

            CustomerData = CustomerData.CreateCustomerData("Siemens", AppPluginName);
            // The XRecord application name is the plugin name, not the assembly title stored in
            // AppName.
            CustomerData.XRecordApplicationName = AppPluginName;
            CustomerData.Logo = Properties.Resources.customerLogo;
            // Depends on AppName, which is set a few lines earlier from the assembly title.
            CustomerData.ApplicationName = AppName;
        }

        public Version PluginVersion { get; set; }
        public string AppName { get; set; }

        public override void Initialize()
        {
            // The base initialization runs before the ribbon panel is created from the button
            // definitions.
            base.Initialize();
            CreateRibbonPanel(CreateRibbonButtonDefinitions());
        }

        /// <summary>
        /// This explicit interface implementation is empty, so unloading the plugin releases
        /// nothing here.
        /// </summary>
        void IExtensionApplication.Terminate()
        {
        }

        /// <summary>
        /// CommandFlags.Session runs the command in the application context rather than inside a
        /// single document's context.
        /// </summary>
        [CommandMethod(BelviLixPluginCmdInsert, CommandFlags.Session)]
        public void CommandInsertShunt()
        {
            CommandInsert(PluginVersion);
        }

        [CommandMethod(BelviLixPluginCmdCopy, CommandFlags.Session)]
        public void CommandCopyShunt()
        {
            CommandCopy("Select the shunt unit to be copied");
        }

        [CommandMethod(BelviLixPluginCmdUpdate, CommandFlags.Session)]
        public void CommandUpdateShunt()
        {
            CommandUpdate(PluginVersion, "Select the shunt unit to be updated");
        }

        [CommandMethod(BelviLixPluginCmdRecalculate, CommandFlags.Session)]
        public void CommandRecalculateShunt()
        {
            // The prompt asks for one or more units confirmed with ENTER, while the other commands
            // prompt for a single unit.
            CommandRecalculate(PluginVersion, "Select the shunt unit(s) for recalculation and press ENTER");
        }

        [CommandMethod(BelviLixPluginCmdMirror, CommandFlags.Session)]
        public void CommandMirrorShunt()
        {
            CommandMirror("Select the shunt unit to be mirrored");
        }

        [CommandMethod(BelviLixPluginCmdViewData, CommandFlags.Session)]
        public void CommandViewShunt()
        {
            CommandView("Select the shunt unit to view technical data");
        }

        private List<RibbonCommandData> CreateRibbonButtonDefinitions()
        {
            // One ribbon logo image is shared by all six buttons.
            var logo = Properties.Resources.customerLogoRibbon;
            // Each entry takes the command ID, a title, a multi-line tooltip using \r\n breaks, a
            // short description, 32- and 16-pixel icons and the logo. The list follows the same
            // order as the command handlers above.
            return new List<RibbonCommandData>
            {
                new RibbonCommandData(
                    BelviLixPluginCmdInsert,
                    "Insert shunt unit",
                    "Insert a new shunt unit to BelviLix project\r\nwith belreNia calculation program.",
                    "Command inserts a new shunt unit",
                    Properties.Resources.insert_shunt_unit_32,
                    Properties.Resources.insert_shunt_unit_16,
                    logo),
                new RibbonCommandData(
                    BelviLixPluginCmdCopy,
                    "Copy shunt unit",
                    "Copy selected shunt unit to BelviLix project.\r\nCalculation for the copied shunt unit can be\r\nexecuted with recalculate command.",
                    "Command copies a shunt unit",
                    Properties.Resources.copy_shunt_unit_32,
                    Properties.Resources.copy_shunt_unit_16,
                    logo),
                new RibbonCommandData(
                    BelviLixPluginCmdUpdate,
                    "Update shunt unit",
                    "Update selected shunt unit to BelviLix project\r\nwith belreNia calculation program.\r\nBefore starting the update operation,\r\nthe primary circuit should be balanced\r\nin BelviLix in order to get the accurate\r\ndriving pressure at the shunt unit.",
                    "Command updates a shunt unit",
                    Properties.Resources.update_shunt_unit_32,
                    Properties.Resources.update_shunt_unit_16,
                    logo),
                new RibbonCommandData(
                    BelviLixPluginCmdRecalculate,
                    "Recalculate shunt units",
                    "Recalculate selected shunt units to BelviLix\r\nproject with belreNia web service calculation program.\r\nConvenient way to update the shunt units\r\ncalculations once the primary circuit is completed.",
                    "Command recalculates shunt units",
                    Properties.Resources.recalculate_shunt_units_32,
                    Properties.Resources.recalculate_shunt_units_16,
                    logo),
                new RibbonCommandData(
                    BelviLixPluginCmdMirror,
                    "Mirror shunt unit",
                    "Mirror selected shunt unit to BelviLix project from left hand version to right hand version or vice versa.",
                    "Command mirrors a shunt unit",
                    Properties.Resources.mirror_shunt_unit_32,
                    Properties.Resources.mirror_shunt_unit_16,
                    logo),
                new RibbonCommandData(
                    BelviLixPluginCmdViewData,
                    "View technical data",
                    "View technical data from selected shunt unit\r\nin BelviLix project.",
                    "Command shows a shunt technical data",
                    Properties.Resources.view_shunt_tecnical_data_32,
                    Properties.Resources.view_shunt_tecnical_data_16,
                    logo)
            };
        }
    }
}
