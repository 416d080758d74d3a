/*
 * Carries one installable package read from a remote list by InstallPackReader, which normalizes
 * Id and Replaces to brace-wrapped uppercase GUID strings. InstallPackCompare then sorts it into a
 * result list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BelviLix.PluginManager.PluginManagerLib
{
	[DebuggerDisplay("{PluginName} {Date}")]
	public class InstallPack
	{
		public string Id { get; set; }

		public string PluginName { get; set; }

		public string Version { get; set; }

		public DateTime Date { get; set; }

		public string FileName { get; set; }

		public long FileSize { get; set; }

		public string URL { get; set; }

		public string DocumentURL { get; set; }

		public string Description { get; set; }

		public string LogoURL { get; set; }

		public string CpuArchitecture { get; set; }

		public List<string> Disciplines { get; set; }

		public List<string> Changes { get; set; }

		public List<string> Replaces { get; set; }

		public List<ProgramVersion> Programs { get; set; }

		/// <summary>
		/// InstallPackCompare sets this to the installed GUID that the package replaces when it
		/// places the package in UpdatedPlugins.
		/// </summary>
		public string PreviousInstallGuid { get; set; }
 	}
}
