/*
 * Saves file update records to updateinfo.xml in DataDirectory as indented UTF-8 XML. The root
 * UpdateInfo element holds one Item per record, each with Name, Date and UpdateMode children. Any
 * existing file is replaced completely, and a null or empty DataDirectory writes nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class UpdateInfoWriter
    {        
        public string DataDirectory { get; set; }

        public void WriteUpdateInfo(IList<FileItem> data)
        {
            if (DataDirectory != null && !DataDirectory.Equals(String.Empty))
            {
                AccessCheck.CheckAllAccess(DataDirectory);
                // The path is joined with a backslash, so DataDirectory should not end with one.
                string updateInfoFile = DataDirectory + "\\updateinfo.xml";

                if (File.Exists(updateInfoFile))
                {
                    // FileMode.Create would truncate anyway; the explicit delete runs after
                    // AccessCheck and before reopening.
                    File.Delete(updateInfoFile);
                }

                using (FileStream fileWriter = File.Open(updateInfoFile, FileMode.Create))
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Encoding = Encoding.UTF8;
                    settings.Indent = true;
                    settings.IndentChars = ("    ");
                    using (XmlWriter writer = XmlWriter.Create(fileWriter, settings))
                    {
                        // False writes standalone="no" in the XML declaration.
                        writer.WriteStartDocument(false);
                        writer.WriteStartElement("UpdateInfo");

                        foreach (FileItem item in data)
                        {
                            writer.WriteStartElement("Item");
                            writer.WriteElementString("Name", item.Name);
                            // Only the calendar date is written, so any time of day, including the
                            // noon shift DownloadUpdate applies to file timestamps, is not kept
                            // here.
                            writer.WriteElementString("Date", item.Date.ToString("yyyy-MM-dd"));
                            writer.WriteElementString("UpdateMode", item.UpdateMode);
                            writer.WriteEndElement();
                        }

                        writer.WriteEndDocument();
                        writer.Flush();
                        writer.Close();
                    }

                }
            }
        }
    }
}
