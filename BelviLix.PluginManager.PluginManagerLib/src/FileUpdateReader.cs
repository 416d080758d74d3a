/*
 * Downloads an XML product list from a URL and deserializes it into FileUpdate entries through
 * ProductArray. Each entry's URL, DocumentURL and LogoURL are trimmed and HTTP-decoded before the
 * list is returned. Connection failures and parsing failures are both rethrown as
 * ApplicationException, each with its own resource message and with the inner exception attached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;

namespace BelviLix.PluginManager.PluginManagerLib
{
	/// <summary>
	/// Reads file update data from remote XML file found on the internet.
	/// </summary>
	public class FileUpdateReader
	{
		public static List<FileUpdate> ReadFileUpdates(string url)
		{
			List<FileUpdate> list = new List<FileUpdate>();

			using (WebClient client = new WebClient())
			{
				client.Headers.Add(Commons.UserAgent, Commons.UserAgentValue);
				// The empty string is passed as the serializer's default namespace.
				var serializer = new XmlSerializer(typeof (ProductArray), string.Empty);
				Stream argStream;
				try
				{
					argStream = client.OpenRead(url);
				}
				catch (WebException e)
				{
					throw new ApplicationException(Properties.Resources.CouldNotConnectToServer, e);
				}
				XmlReader xmlReader = XmlReader.Create(argStream);
				try
				{
					var array = (ProductArray) serializer.Deserialize(xmlReader);
					// A document without a products element yields an empty list rather than an
					// error.
					if (array.products != null)
					{
						foreach (FileUpdate fileUpdate in array.products)
						{
							list.Add(FileUpdateUrlConversion(fileUpdate));
						}
					}
					argStream.Close();
					xmlReader.Close();
				}
				catch (Exception e)
				{
					argStream.Close();
					xmlReader.Close();
					throw new ApplicationException(Properties.Resources.CanNotGetRequiredDataFromServer, e);
				}
			}
			return list;
		}

		/// <summary>
		/// Changes and returns the same instance; null URL fields stay null.
		/// </summary>
		private static FileUpdate FileUpdateUrlConversion(FileUpdate fileUpdate)
		{
			string url = fileUpdate.URL;
			if (url != null)
			{
				fileUpdate.URL = Utility.HttpUrlDecode(url.Trim());
			}

			string docurl = fileUpdate.DocumentURL;
			if (docurl != null)
			{
				fileUpdate.DocumentURL = Utility.HttpUrlDecode(docurl.Trim());
			}

			string logoUrl = fileUpdate.LogoURL;
			if (logoUrl != null)
			{
				fileUpdate.LogoURL = Utility.HttpUrlDecode(logoUrl.Trim());
			}

			return fileUpdate;
		}
	}
}
