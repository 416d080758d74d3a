/*
 * Sends plugin usage events to the MagiTelemetry client for COM callers. Initialize sets up the
 * static client with a fixed client ID and the chosen server. The insert and update methods put
 * the caller's PluginStats into one shared PluginStatistics object and send it under a fixed event
 * name. AddStatsObject forwards any object under a name the caller picks, and FlushQueue closes
 * the client. PluginStatistics exposes the struct's fields as read-only properties.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvoTor
{
    // Class for basic plugin statistics
    public class PluginStatistics
    {
        /// <summary>
        /// Replaced on every insert or update call; before the first one it is the default struct,
        /// so the string properties return null.
        /// </summary>
        public PluginStats statistics;

        public string PluginName
        {
            get { return statistics.PluginName; }
        }

        public string PluginVersion
        {
            get { return statistics.PluginVersion; }
        }

        public string ManufacturerName
        {
            get { return statistics.ManufacturerName; }
        }

        public string ProductCode
        {
            get { return statistics.ProductCode; }
        }

        public string VariantCode
        {
            get { return statistics.VariantCode; }
        }

        public string Platform
        {
            get { return statistics.Platform; }
        }

        public string PlatformVersion
        {
            get { return statistics.PlatformVersion; }
        }

        public string Action
        {
            get
            {
                // Enum name with underscores turned into spaces: Manual_update gives "Manual
                // update", modifyAhuQuote stays unchanged, and an undefined value such as 7 gives
                // "7".
                Action a = statistics.Action;
                return a.ToString().Replace("_", " ");
            }
        }
    }   // class PluginStatistics

    [ComVisible(true)]
    [Guid("2A348B31-5FDE-4367-AC79-E12632F06CB2")]
    [ClassInterface(ClassInterfaceType.None)]
    public class JalvoTor : IJalvoTor
    {
        private const string BELVILIX_PLUGINS_INSERT_EVENT = "BELVILIXPLUGIN_INSERT_PRODUCT";
        private const string BELVILIX_PLUGINS_UPDATE_EVENT = "BELVILIXPLUGIN_UPDATE_PRODUCT";
        private const string BELVILIX_PLUGINS_STATS_CLIENT_ID = "YOUR-TELEMETRY-CLIENT-ID";

        /// <summary>
        /// One wrapper reused by both send methods, so its content matches the stats from the
        /// latest insert or update call.
        /// </summary>
        private PluginStatistics pluginStatistics = new PluginStatistics();

        public JalvoTor() { }

        public void Initialize(TelemetryServer server)
        {
            MagiTelemetry.Lib.Server imsServer = (MagiTelemetry.Lib.Server)server;

            MagiTelemetry.Lib.MagiTelemetryClient.Initialize(BELVILIX_PLUGINS_STATS_CLIENT_ID, imsServer);
        }

        public void AddInsertStats(PluginStats stats)
        {
            pluginStatistics.statistics = stats;
            MagiTelemetry.Lib.MagiTelemetryClient.SendEvent(BELVILIX_PLUGINS_INSERT_EVENT, pluginStatistics);
        }

        public void AddUpdateStats(PluginStats stats)
        {
            pluginStatistics.statistics = stats;
            MagiTelemetry.Lib.MagiTelemetryClient.SendEvent(BELVILIX_PLUGINS_UPDATE_EVENT, pluginStatistics);
        }

        public void AddStatsObject(string statsID, object stats)
        {
            MagiTelemetry.Lib.MagiTelemetryClient.SendEvent(statsID, stats);
        }

        public void FlushQueue()
        {
            MagiTelemetry.Lib.MagiTelemetryClient.Close();
        }
    }   // class JalvoTor
}   // namespace JalvoTor
