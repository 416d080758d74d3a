/*
 * Downloads a remote package list, deserializes it into InstallPackArray and normalizes each entry
 * before returning it. Normalization trims and HTTP-decodes the three URL fields. It also rewrites
 * Id and each Replaces element into the uppercase, brace-wrapped 38-character GUID form that
 * InstallPackCompare compares with registry subkey names. Values that cannot take that form become
 * a null Id or are dropped from Replaces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Serialization;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class InstallPackReader
    {
        public static IList<InstallPack> ReadPluginUpdates(string url)
        {
            IList<InstallPack> list = new List<InstallPack>();
            using (WebClient client = new WebClient())
            {
                client.Headers.Add(Commons.UserAgent, Commons.UserAgentValue);
                var serializer = new XmlSerializer(typeof(InstallPackArray), string.Empty);
                // OpenRead sits outside the try, so connection errors propagate as the original
                // exception; only deserialization errors are wrapped in ApplicationException.
                Stream argStream = client.OpenRead(url);
                InstallPackArray array;

                try
                {
                    array = (InstallPackArray)serializer.Deserialize(argStream);
                }
                catch (Exception e)
                {
                    argStream.Close();
                    throw new ApplicationException(Properties.Resources.CanNotGetRequiredDataFromServer, e);
                }
                foreach (InstallPack pack in array.products)
                {
                    list.Add(PluginUpdateConversion(pack));
                }
                argStream.Close();
            }
            return list;
        }

        private static InstallPack PluginUpdateConversion(InstallPack plugin)
        {
            string url = plugin.URL;
            if (url != null)
            {
                plugin.URL = Utility.HttpUrlDecode(url.Trim());
            }

            string docurl = plugin.DocumentURL;
            if (docurl != null)
            {
                plugin.DocumentURL = Utility.HttpUrlDecode(docurl.Trim());
            }

            string logoUrl = plugin.LogoURL;
            if (logoUrl != null)
            {
                plugin.LogoURL = Utility.HttpUrlDecode(logoUrl.Trim());
            }

            // A literal null in any case becomes a null Id, and so does any value that is not 38
            // characters long after bracing. InstallPackCompare skips such packages unless
            // registry checks are ignored. A bare 36-character GUID gains braces and becomes 38
            // characters.
            string guid = plugin.Id?.Trim();
            if (guid != null)
            {
                if (guid.ToLower().Equals("null"))
                {
                    guid = null;
                }
                else
                {
                    guid = guid.ToUpper().Trim();
                    if (guid.Length == 36)
                    {
                        guid = "{" + guid + "}";
                    }
                }
            }
            if (guid != null && guid.Length == 38)
            {
                plugin.Id = guid;

            }
            else
            {
                plugin.Id = null;
            }
            var list = new List<string>();
            // Replaces entries follow the same bracing rule, and entries of any other length are
            // left out.
            foreach (string item in plugin.Replaces)
            {
                guid = item.ToUpper().Trim();
                if (guid.Length == 36)
                {
                    guid = "{" + guid + "}";
                }

                if (guid.Length == 38)
                {
                    list.Add(guid);
                }
            }
            plugin.Replaces = list;


            return plugin;
        }

    }
}
