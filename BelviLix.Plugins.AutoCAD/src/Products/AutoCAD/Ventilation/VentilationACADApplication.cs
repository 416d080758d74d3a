/*
 * Adapts the ventilation application to AutoCAD. Construction installs an AutoCAD-specific
 * ventilation service as the shared static service, and the class builds the ribbon, reports the
 * AutoCAD version and the BelviLix build, and looks up systems by name. The insert command goes
 * through a check against the minimum BelviLix build held by the nested version class. If the
 * check fails, a message naming that minimum is shown instead.
 */
using System;
using System.Collections.Generic;

//BelviLix plugins internal
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.UI;
using BelviLix.Plugins.AutoCAD.BL.Utils;

//AutoCAD
using Auto = Autodesk.AutoCAD.ApplicationServices;
using AcCor = Autodesk.AutoCAD.Runtime;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcEd = Autodesk.AutoCAD.EditorInput;
using System.Windows;
using System.Windows.Media.Media3D;
using BelviLix.Plugins.QPD;
using System.Windows.Threading;
using static BelviLix.Plugins.Models.CustomerData;

namespace BelviLix.Plugins.Products.AutoCAD.Ventilation
{
    public class VentilationACADApplication : VentilationApplication
    {
        private RibbonApplication ribbonApplication;

        public VentilationACADApplication(string pluginName, string loggingConfigurationFile)
            : base(pluginName, loggingConfigurationFile)
        {
            // Assigns a static property on the base type, so each construction replaces the
            // service used by every VentilationApplication.
            VentilationApplication.VentilationService = new VentilationACADService();
        }

        public void CreateRibbonPanel(List<RibbonCommandData> commandDataList)
        {
            // The ribbon is built from the caller's command list and labelled with the customer
            // name.
            ribbonApplication = new RibbonApplication(CustomerData.Customer, commandDataList);
        }

        /// <summary>
        /// The insert command runs only when a BelviLix build at least as new as BelviLixVersion is
        /// loaded; otherwise the user is told which version is required.
        /// </summary>
        public override void CommandInsert(Version pluginVersion, bool showInsertView = false)
        {
            if (BelviLixLoaded())
                base.CommandInsert(pluginVersion, showInsertView);
            else
                BelviLixNotLoaded();
        }

        public override string GetPlatformName()
        {
            return "AutoCAD";
        }

        public override string GetPlatformVersion()
        {
            // Joins AutoCAD's major and minor version numbers with a dot.
            return String.Format("{0}.{1}", Auto.Application.Version.Major.ToString(),
                Auto.Application.Version.Minor.ToString());
        }

        public override int GetBelviLixVersion()
        {
            // Returns the loaded build as a single integer.
            return MagiComUtils.GetMagiComUtilsInstance().GetVersion();      // Eg. 20140100
        }

        protected List<BelviLixProjectSystem> GetBelviLixSystemsWithName(string systemName)
        {
            return MagiComUtils.GetMagiComUtilsInstance().GetSystems(systemName);
        }

        private bool BelviLixLoaded()
        {
            // Passes the integer minimum build and leaves the comparison to IsBelviLixLoaded.
            return MagiComUtils.GetMagiComUtilsInstance().IsBelviLixLoaded(new VentilationACADApplication.BelviLixVersion().Version);
        }

        private void BelviLixNotLoaded()
        {
            // Shows the minimum build in its dotted form from ToString, followed by "or later".
            MessageBox.Show("BelviLix project version " + new VentilationACADApplication.BelviLixVersion().ToString() + "\r\nor later is required for this operation.", CustomerData.Customer + " operation", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Minimum required BelviLix version in yyyymm00 form. ToString keeps the year and month,
        /// so 20151100 is shown as 2015.11.
        /// </summary>
        private class BelviLixVersion
        {
            private const int IntVersion = 20151100;

            public int Version { get { return IntVersion; } }

            public override string ToString()
            {
                var stringVersion = IntVersion.ToString();
                // Relies on the constant having at least six digits. Its last two digits are
                // dropped from the displayed form.
                return stringVersion.Substring(0, 4) + "." + stringVersion.Substring(4, 2);
            }
        }
    }
}
