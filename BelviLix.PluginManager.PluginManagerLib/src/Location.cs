/*
 * One named download location, with its list URLs keyed by list name.
 */
using System.Collections.Generic;

namespace BelviLix.PluginManager.PluginManagerLib
{
	public class Location
	{
		public string Name { get; set; }

		public Dictionary<string, string> ListURLs { get; set; }
	}
}
