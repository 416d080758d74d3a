/*
 * Builds a list of local file entries by merging a directory listing with an optional
 * updateinfo.xml in the same directory. Each file found starts with update mode Ask and a default
 * Date. Matching Item entries in the XML then overwrite Date and UpdateMode. XML entries with no
 * file on disk are added only when their mode is no. The XML file itself is never listed as an
 * item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace BelviLix.PluginManager.PluginManagerLib
{
	/// <summary>
	/// Reads specific files in specific directory. 
	/// Optionally only files with the given extension (e.g. ".txt") are read.
	/// </summary> 
	public class FileItemReader
	{
		/// <summary>
		/// Keyed by the lowercased file name, so a directory entry and an XML Name that differ only
		/// in case merge into one item.
		/// </summary>
		private Dictionary<string, FileItem> items = new Dictionary<string, FileItem>();

		public string DataDirectory { get; set; }

		public string Extension { get; set; }

		public List<FileItem> ReadItems()
		{
			List<FileItem> itemList = new List<FileItem>();
			IList<string> files;

			try
			{
				if (Extension != null && !Extension.Trim().Equals(string.Empty))
				{
					files = new List<string>(Directory.GetFiles(DataDirectory, "*" + Extension));
				}
				else
				{
					files = new List<string>(Directory.GetFiles(DataDirectory));
				}

				foreach (string file in files)
				{
					// Strips the directory and one separator, so DataDirectory dir and file
					// dir\a.dat give a.dat; DataDirectory is expected without a trailing
					// separator.
					string item = file.Substring(DataDirectory.Length + 1);
					if (!item.ToLower().Equals("updateinfo.xml"))
					{
						FileItem newItem = new FileItem();
						newItem.Name = item;
						newItem.UpdateMode = "Ask";
						items.Add(item.ToLower(), newItem);
					}
				}
			}
			catch (Exception e)
			{
				// Listing failures, such as a missing directory, surface as ApplicationException
				// carrying only the original message.
				throw new ApplicationException(e.Message);
			}
			
			string path = DataDirectory + "\\updateinfo.xml";

			if (File.Exists(path))
			{
				var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
				XmlReader reader = null;
				try
				{
					reader = XmlReader.Create(fs);

					if (reader.ReadToFollowing("UpdateInfo"))
					{
						while (reader.ReadToFollowing("Item"))
						{
							if (reader.ReadToFollowing("Name"))
							{
								string l_name = reader.ReadElementContentAsString().Trim();
								string name = l_name.ToLower();
								if (items.ContainsKey(name))
								{
									FileItem item = items[name];
									// Date and UpdateMode are searched for only as following
									// siblings of Name, so they must come after Name inside the
									// Item.
									if (reader.ReadToNextSibling("Date"))
									{
										item.Date = reader.ReadElementContentAsDateTime();
									}

									if (reader.ReadToNextSibling("UpdateMode"))
									{
										item.UpdateMode = reader.ReadElementContentAsString().Trim();
									}
								}
								else
								{
									if (name != null && !name.Trim().Equals(string.Empty))
									{
										FileItem newItem = new FileItem();
										newItem.Name = l_name;
										if (reader.ReadToNextSibling("Date"))
										{
											newItem.Date = reader.ReadElementContentAsDateTime();
										}

										if (reader.ReadToNextSibling("UpdateMode"))
										{
											newItem.UpdateMode = reader.ReadElementContentAsString().Trim();
										}

										// Entries with no file behind them are kept only when
										// their mode is no, compared case-insensitively.
										if (newItem.UpdateMode.ToLower().Equals("no"))
										{
											items.Add(name, newItem);
										}
									}
								}
							}
							reader.ReadToDescendant("Item");
						}
					}
					reader.Close();
					fs.Close();
				}
				catch (Exception e)
				{
					if (reader != null)
					{
						reader.Close();
					}

					fs.Close();
					throw new ApplicationException(Properties.Resources.ErrorOnReadingFile + path, e);
				}
			}

			foreach (FileItem item in items.Values)
			{
				itemList.Add(item);
			}
			return itemList;
		}
	}
}
