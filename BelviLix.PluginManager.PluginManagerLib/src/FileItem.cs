/*
 * Describes one local file: its name, date and update mode, as built by FileItemReader.
 */
using System;

namespace BelviLix.PluginManager.PluginManagerLib
{
	public class FileItem
	{
		public string Name { get; set; }

		public DateTime Date { get; set; }

		public string UpdateMode { get; set; }
	}
}
