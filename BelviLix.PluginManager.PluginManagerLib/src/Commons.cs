/*
 * Holds constants and settings shared by the readers and the downloader: the User-Agent header
 * name and value, where the location-list URL is looked up, its fallback, and process bitness.
 */
using System;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public static class Commons
	{
		public const string LastSupportedYear = "2020";
				
		public const string UserAgent = "User-Agent";
		public static string UserAgentValue { get; set; }

		public const string CheckForUpdatesRegKey = @"SOFTWARE\Welvidor Oy\Plugin Manager";
		public const string LocationListURLRegValue = "LocationListURL";
		public const string LocationListURLDefault = @"http://www.welvidor.fi/product/updatelocations/updatelocations.xml";

		public static bool Is64BitProcess
		{
			// An 8-byte pointer means a 64-bit process, which decides both the registry branches
			// read and the CPU architectures accepted.
			get { return IntPtr.Size == 8; }
		}

		public static void SetUserAgentValue(string pluginName)
		{
			// Spaces are removed from the plugin name, so My Plugin becomes MyPlugin at the end;
			// each WebClient in these files sends UserAgentValue, so set it first.
			UserAgentValue = string.Format(@"PluginUpdater/2017.5/{0}", pluginName.Replace(" ", string.Empty));			
		}
		
	}
}
