/*
 * Finds the download locations for one platform program. ReadLocations needs Program set. It takes
 * the location-list URL from the machine registry or a built-in default, downloads that XML and
 * fills the locations field. GetLocation and GetLocations only read that field, so they return
 * nothing until ReadLocations has run. For each Location element it keeps the Name and the list
 * URLs of the Program whose ProgramName equals PlatformProgram, keyed by ListName, such as the
 * plugins and localizations lists that InstallPackCompare looks up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using Microsoft.Win32;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class LocationReader
    {
        private IList<Location> locations = new List<Location>();

        public string Program { get; set; }

        /// <summary>
        /// Maps Program to one of the two platform names used in the XML. The first check is
        /// case-sensitive and the second lowercases Program first; anything else falls to mcrev.
        /// Program must not be null here.
        /// </summary>
        public string PlatformProgram
        {
            get
            {
                if (Program.Contains("aca") || Program.ToLower().Contains("autocad"))
                {
                    return "mcaca";
                }
                return "mcrev";
            }
        }

        public void ReadLocations()
        {
            if (Program == null)
            {
                throw new ApplicationException(Properties.Resources.ProgramNameNotInitialized);
            }
            locations = new List<Location>();
            RegistryKey localMachine = Registry.LocalMachine;
            RegistryKey regKey = localMachine.OpenSubKey(Commons.CheckForUpdatesRegKey);
            string listUrl = null;
            if (regKey != null)
            {
                // The default argument covers a key that exists without the value; the null check
                // below covers a missing key.
                listUrl = (string)regKey.GetValue(Commons.LocationListURLRegValue, Commons.LocationListURLDefault);
                regKey.Close();
            }

            if (listUrl == null)
            {
                listUrl = Commons.LocationListURLDefault;
            }

            ReadLocationsFromUrl(listUrl);
        }

        public Location GetLocation(string name)
        {
            foreach (Location location in locations)
            {
                // Names compare exactly and case-sensitively; the first match wins, and null means
                // no location has that name.
                if (location.Name.Equals(name))
                {
                    return location;
                }
            }

            return null;
        }

        public List<string> GetLocations()
        {
            var list = new List<string>();
            foreach (Location location in locations)
            {
                list.Add(location.Name);
            }
            return list;
        }

        private void ReadLocationsFromUrl(string url)
        {
            WebClient client = new WebClient();
            client.Headers.Add(Commons.UserAgent, Commons.UserAgentValue);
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
                if (xmlReader.ReadToFollowing("Locations"))
                {
                    while (xmlReader.ReadToFollowing("Location"))
                    {
                        // ReadSubtree confines the Name and Program searches to the current
                        // Location. Closing it moves the outer reader past that element, so the
                        // loop continues with the next Location.
                        XmlReader locationSubTreeReader = xmlReader.ReadSubtree();
                        if (locationSubTreeReader.ReadToFollowing("Name"))
                        {
                            var location = new Location();
                            location.Name = locationSubTreeReader.ReadElementContentAsString().Trim();
                            location.ListURLs = ReadProgramUpdateLists(locationSubTreeReader);
                            locations.Add(location);
                        }
                        locationSubTreeReader.Close();
                    }
                }

                xmlReader.Close();
                argStream.Close();
            }
            catch (XmlException e)
            {
                xmlReader.Close();
                argStream.Close();
                throw new ApplicationException(Properties.Resources.CanNotGetRequiredDataFromServer, e);

            }
        }

        /// <summary>
        /// Returns an empty dictionary when no Program in the Location matches, so GetLocation can
        /// return a location with no list URLs.
        /// </summary>
        private Dictionary<string, string> ReadProgramUpdateLists(XmlReader reader)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            while (reader.ReadToFollowing("Program"))
            {
                XmlReader programReader = reader.ReadSubtree();
                if (programReader.ReadToDescendant("ProgramName"))
                {
                    if (programReader.ReadElementContentAsString().Trim().Equals(PlatformProgram))
                    {
                        dict = ReadUpdateLists(programReader);
                        programReader.Close();
                        break;
                    }
                }
                programReader.Close();
            }
            return dict;
        }

        private Dictionary<string, string> ReadUpdateLists(XmlReader reader)
        {
            var dict = new Dictionary<string, string>();
            string listName = null;
            string url = null;
            while (reader.ReadToFollowing("List"))
            {
                if (reader.ReadToFollowing("ListName"))
                {
                    listName = reader.ReadElementContentAsString().Trim();
                    if (reader.ReadToNextSibling("URL"))
                    {
                        url = reader.ReadElementContentAsString().Trim();
                        // A repeated ListName within one Program makes Dictionary.Add throw
                        // ArgumentException.
                        dict.Add(listName, Utility.HttpUrlDecode(url));
                    }
                }
            }
            return dict;
        }
    }
}
