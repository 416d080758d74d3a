/*
 * Abstract plugin application that inserts a hood. CommandInsert asks HoodConnModule to start an
 * insert operation, passing a platform id mapped from the subclass's GetPlatformName. It sends the
 * resulting hood to the shared static HoodService and records statistics only when a quote URI
 * comes back. HoodConnModule must be assigned before CommandInsert runs.
 */
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Hood;
using static BelviLix.Plugins.Models.CustomerData;
using static MagiDefines;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO.Compression;
using BrivoLin.ViewModels;
using BrivoLin.Utils;

namespace BelviLix.Plugins.UI
{
    public abstract class HoodApplication : BasePluginApplication
    {
        protected static HoodService HoodService;
        protected HoodDIMSwConnectionModule HoodConnModule;

        public HoodApplication(string pluginName, string loggingConfigurationFile) : base(pluginName, loggingConfigurationFile)
        {
        }

        public virtual void CommandInsert(Version pluginVersion, Dictionary<int, string> supplySystems, Dictionary<int, string> extractSystems)
        {
            Hood hood = HoodConnModule.StartInsertOperation(GetPlatformIdForOperation(), pluginVersion, CustomerData.ApplicationName, supplySystems, extractSystems);
            // A null hood means the operation produced nothing, so nothing is inserted or
            // recorded.
            if (hood != null)
            {
                string newQuoteURI = HoodService.InsertHood(hood);
                if (newQuoteURI != null)
                {
                    // Statistics use the product code of the first hood module.
                    AddStatistics(JalvoTor.Action.modifyAhuQuote, hood.HoodModules[0].ProductCode, newQuoteURI, GetPlatformName(), GetPlatformVersion());
                }
            }
        }

        /// <summary>
        /// Maps "AutoCAD" to "MCACA", "Revit" to "REVIT" and "MCRevit" to "MCREVIT"; any other name
        /// gives an empty string.
        /// </summary>
        string GetPlatformIdForOperation()
        {
            string platformName = string.Empty;
            switch (GetPlatformName())
            {
                case "AutoCAD":
                    platformName = "MCACA";
                    break;
                case "Revit":
                    platformName = "REVIT";
                    break;
                case "MCRevit":
                    platformName = "MCREVIT";
                    break;
            }
            return platformName;
        }

        public abstract string GetPlatformName();

        public abstract string GetPlatformVersion();
    }
}
