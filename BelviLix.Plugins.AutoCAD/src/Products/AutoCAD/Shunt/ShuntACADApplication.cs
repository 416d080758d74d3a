using System;
using System.Collections.Generic;
using System.Linq;
using BelviLix.Plugins.AutoCAD.BL;
using BelviLix.Plugins.AutoCAD.BL.Utils;
using BelviLix.Plugins.UI;
using Auto = Autodesk.AutoCAD.ApplicationServices;

namespace BelviLix.Plugins.Products.AutoCAD.Shunt
{
    /// <summary>
    /// AutoCAD host for the shunt plugins. The constructor installs the AutoCAD shunt service as
    /// the shared one; a supplier's plugin adds its connection module, commands and ribbon.
    /// </summary>
    public class ShuntACADApplication : ShuntApplication
    {
        private RibbonApplication ribbonApplication;

        public ShuntACADApplication(string pluginName, string loggingConfigurationFile)
            : base(pluginName, loggingConfigurationFile)
        {
            ShuntService = new ShuntACADService(this);
        }

        public void CreateRibbonPanel(List<RibbonCommandData> commandDataList)
        {
            ribbonApplication = new RibbonApplication(CustomerData.Customer, commandDataList);
        }

        public override string GetPlatformName()
        {
            return "AutoCAD";
        }

        public override string GetPlatformVersion()
        {
            return String.Format("{0}.{1}", Auto.Application.Version.Major.ToString(),
                Auto.Application.Version.Minor.ToString());
        }

        public override int GetBelviLixVersion()
        {
            return MagiComUtils.GetMagiComUtilsInstance().GetVersion();      // Eg. 20140100
        }

        /// <summary>
        /// In AutoCAD a project's heating system holds both supply and return, so the heating
        /// systems go to systems1 and systems2 stays empty. Cooling systems are not offered: the
        /// project's systems are read with their temperatures for heating only.
        /// </summary>
        public override void GetHeatingAndCoolingSystems(ref List<BelviLixProjectSystem> systems1, ref List<BelviLixProjectSystem> systems2)
        {
            systems1.AddRange(MagiComUtils.GetMagiComUtilsInstance().GetSystems("heating"));
        }

        /// <summary>
        /// The user picks a pipe of the primary circuit; its system, when it is one of the given
        /// systems, is the primary system. Nothing picked gives an empty list.
        /// </summary>
        public override List<string> PrimarySystemSelection(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2)
        {
            var systemIds = new List<string>();
            string pipe = BelviLixMgr.SelectPart("Select a pipe of the primary circuit");
            if (pipe != null)
            {
                string systemId = MagiComUtils.GetMagiComUtilsInstance().GetPartAttribute<string>(pipe, "/Part/System/ID");
                if (systems1.Concat(systems2).Any(system => system.ID == systemId))
                {
                    systemIds.Add(systemId);
                }
            }
            return systemIds;
        }
    }
}
