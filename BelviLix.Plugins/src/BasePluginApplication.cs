/*
 * Holds what every plugin shares: its name, logging configuration file, customer data and a
 * JalvoTor telemetry client created in the constructor. Initialize configures log4net from the
 * installation directory and starts the telemetry client, and Close flushes its queue, so
 * statistics added in between are sent on close. AddStatistics builds a PluginStats record from
 * CustomerData and queues it as an insert or an update, so CustomerData must be set before the
 * first call. The assembly helpers read the version and title of whichever assembly calls them.
 */
using System;
using System.Reflection;
using BelviLix.Plugins.Models;
using JalvoTor;

namespace BelviLix.Plugins
{
    public abstract class BasePluginApplication
    {
        public BasePluginApplication(
            string pluginName,
            string loggingConfigurationFile)
        {
            PluginName = pluginName;
            LoggingConfigurationFileName = loggingConfigurationFile;
            DBPluginStats = new JalvoTor.JalvoTor();
        }

        public string LoggingConfigurationFileName { get; set; }
        public string PluginName { get; set; }
        public CustomerData CustomerData { get; set; }
        public JalvoTor.JalvoTor DBPluginStats { get; set; }

        /// <summary>
        /// Logs the message, source and stack trace through log4net, then shows only the message to
        /// the user.
        /// </summary>
        public void ShowException(Exception ex, string applicationNameVersion)
        {
            var logger = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
            logger.ErrorFormat("Exception: {0} {1} {2}", ex.Message, ex.Source, ex.StackTrace);
            System.Windows.MessageBox.Show($"{ex.Message}", applicationNameVersion);
        }

        public virtual void Initialize()
        {
            if (!String.IsNullOrEmpty(LoggingConfigurationFileName))
            {
                // The configuration path is the installation directory joined to the file name
                // with a backslash.
                log4net.Config.XmlConfigurator.Configure(new Uri(InstallationInfo.GetInstance().GetInstallationDirectory() + "\\" + LoggingConfigurationFileName));
            }
            DBPluginStats.Initialize(TelemetryServer.Highcharts);
        }

        public virtual void Close()
        {
            DBPluginStats.FlushQueue();
        }

        /// <summary>
        /// Starts the telemetry client like Initialize, but without configuring logging;
        /// CloseStatsDB likewise only flushes the queue.
        /// </summary>
        public void InitializeStatsDB()
        {
            DBPluginStats.Initialize(TelemetryServer.Highcharts);
        }

        public void CloseStatsDB()
        {
            DBPluginStats.FlushQueue();
        }

        /// <summary>
        /// Add statistics to the queue
        /// </summary>
        /// <param name="action">Action type from JalvoTor.Action</param>
        /// <param name="productCode">BelviLix product code</param>
        /// <param name="productVariantCode">BelviLix product code</param>
        public void AddStatistics(JalvoTor.Action action, string productCode, string productVariantCode, string platform, string platformVersion)
        {
            var stats = CreateStatistics(action, platform, platformVersion, productCode, productVariantCode);

            // Only Insert and the three update actions are queued; for any other action the record
            // is built and discarded.
            switch (action)
            {
                case JalvoTor.Action.Insert:
                    DBPluginStats.AddInsertStats(stats);
                    break;
                case JalvoTor.Action.Auto_update:
                case JalvoTor.Action.Manual_update:
                case JalvoTor.Action.Replace_update:
                    DBPluginStats.AddUpdateStats(stats);
                    break;
            }
        }

        /// <summary>
        /// Provides version information for plugin. Version number is determined from “Assembly Version”.
        /// </summary>
        /// <param name="format">name this verion attribute</param>
        /// <returns></returns>
        public string GetAssemblyPluginVersion(String format)
        {
            Version version = Assembly.GetCallingAssembly().GetName().Version;
            switch (format)
            {
                case "{0}.{1}.{2}":
                    return String.Format(format, version.Major, version.Minor, version.Build);
                case "{0}{1}{2}":
                    return String.Format(
                        format, 
                        version.Major, 
                        version.Minor.ToString().PadLeft(2,'0'), 
                        version.Build.ToString().PadLeft(2, '0'));
                default:
                    return version.ToString();
            }
        }

        /// <summary>
        /// Provides version information for plugin. Version number is determined from “Assembly Version”.
        /// </summary>
        /// <returns>Version</returns>
        public Version GetAssemblyPluginVersion()
        {
            return Assembly.GetCallingAssembly().GetName().Version;
        }

        /// <summary>
        /// Provides a title for plugin. Title is determined from “Assembly Title”
        /// </summary>
        /// <returns></returns>
        public string GetAssemblyTitle()
        {
            return ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetCallingAssembly(), typeof(AssemblyTitleAttribute), false)).Title;
        }

        public virtual int GetBelviLixVersion()
        {
            return 0;
        }

        /// <summary>
        /// The plugin name comes from CustomerData.ApplicationName and the version from the
        /// installation info, not from this class's PluginName property.
        /// </summary>
        private PluginStats CreateStatistics(JalvoTor.Action action, string platform, string platformVersion, string productCode, string productVariantCode)
        {
            return new PluginStats()
            {
                Action = action,
                ManufacturerName = CustomerData.Customer,
                Platform = platform,
                PlatformVersion = platformVersion,
                PluginName = CustomerData.ApplicationName,
                PluginVersion = InstallationInfo.GetInstance().GetApplicationVersion().ToString(),
                ProductCode = productCode,
                VariantCode = productVariantCode
            };
        }

        public virtual void WriteLogComment(Exception e, string comment)
        {
        }
    }
}
