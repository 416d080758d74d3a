/*
 * Finds which updates apply by comparing the files in a local data directory against an online
 * file list, then downloads chosen updates into that directory. CompareUpdates uses Content and
 * SelectedProgram to choose the remote list URL. It then runs one compare method, which scans
 * local files of a single extension into the private fileTable and sorts each matching online
 * entry into FileUpdates, FileReplacements or FileNewOnes. DownloadUpdate, SetUpdateMode,
 * ResetUpdateModes, InstalledFileDate and UpdateInfo all read or change that same fileTable, so a
 * compare has to run first; before that, they do nothing or return defaults. UpdateInfo then
 * persists the table's names, dates and update modes through UpdateInfoWriter. An update mode of
 * "No" (any case) keeps a local file out of comparison and out of replacement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Microsoft.Win32;
using BelviLix.PluginManager.PluginManagerLib;
using BelviLix.PluginManager.PluginManagerLib.Constants;
using BelviLix.PluginManager.PluginManagerLib.Properties;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class UpdateCompare
    {
        public string RemoteUrl { get; set; }
        public string PathInUserComputer { get; set; }
        /// <summary>
        /// Its ListURLs must hold the keys "databases" and "2dsymbols"; a missing key makes the
        /// dictionary lookup in CompareUpdates throw.
        /// </summary>
        public Location Location { get; set; }
        public string SelectedProgram { get; set; }
        public string SelectedProgramVersion { get; set; }
        /// <summary>
        /// Compared case-sensitively with "product" and "symbols"; any other value leaves all three
        /// result dictionaries empty after CompareUpdates.
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// Disciplines the user selected; DisciplineMatch replaces null with an empty list, which
        /// then matches only files that list no discipline.
        /// </summary>
        public IList<String> Disciplines { get; set; }
        /// <summary>
        /// Online files not installed locally whose Replaces list names an installed file, keyed by
        /// lowercase file name.
        /// </summary>
        public Dictionary<String, FileUpdate> FileReplacements { get; set; }
        /// <summary>
        /// Online files already installed locally with a strictly newer date, keyed by lowercase
        /// file name.
        /// </summary>
        public Dictionary<String, FileUpdate> FileUpdates { get; set; }
        /// <summary>
        /// Online files neither installed nor replacing an installed file, keyed by lowercase file
        /// name.
        /// </summary>
        public Dictionary<String, FileUpdate> FileNewOnes { get; set; }
        /// <summary>
        /// Set by DownloadUpdate on failure and never cleared, so it can hold a message from an
        /// earlier failed call.
        /// </summary>
        public String LastError { get; set; }
        
        /// <summary>
        /// Local file items keyed by lowercase file name. It stays null until a compare method
        /// runs, and each compare rebuilds it from disk, dropping any unsaved mode changes.
        /// </summary>
        private Dictionary<String, FileItem> fileTable;

        /// <summary>
        /// The three dictionaries are replaced up front, so results never carry over between calls.
        /// Content and SelectedProgram must be non-null, because Equals is called on them.
        /// </summary>
        public void CompareUpdates()
        {
            FileReplacements = new Dictionary<string, FileUpdate>();
            FileUpdates = new Dictionary<string, FileUpdate>();
            FileNewOnes = new Dictionary<string, FileUpdate>();

            // Both program identifiers take the same path for each content type; only the list URL
            // and the compare method differ between "product" and "symbols".
            if (Content.Equals("product") && SelectedProgram.Equals(ProgramName.BelviLixForAutoCAD))
            {
                RemoteUrl = Location.ListURLs["databases"];
                CompareProductDatabaseUpdates(); 
            }

            if (Content.Equals("product") && SelectedProgram.Equals(ProgramName.BelviLixForRevit))
            {
                RemoteUrl = Location.ListURLs["databases"];
                CompareProductDatabaseUpdates(); 
            }

            if (Content.Equals("symbols") && SelectedProgram.Equals(ProgramName.BelviLixForAutoCAD))
            {
                RemoteUrl = Location.ListURLs["2dsymbols"];
                Compare2DSymbolsUpdates();
            }

            if (Content.Equals("symbols") && SelectedProgram.Equals(ProgramName.BelviLixForRevit))
            {
                RemoteUrl = Location.ListURLs["2dsymbols"];
                Compare2DSymbolsUpdates();
            }
        }

        /// <summary>
        /// All the file items in the updater info manipulated in some way (update, no, ...)
        /// </summary>
        public void UpdateInfo()
        {
            // Does nothing before a compare has built fileTable, or without a target directory.
            // The whole updateinfo.xml is rewritten from the table in dictionary enumeration
            // order.
            if (fileTable != null && !String.IsNullOrEmpty(PathInUserComputer))
            {
                List<FileItem> itemList = new List<FileItem>();
                foreach (FileItem item in fileTable.Values)
                {
                    itemList.Add(item);
                }

                UpdateInfoWriter infoWriter = new UpdateInfoWriter();
                infoWriter.DataDirectory = this.PathInUserComputer;
                infoWriter.WriteUpdateInfo(itemList);
            }
        }

        /// <summary>
        /// Download an update to the user's computer
        /// </summary>
        /// <returns>True if the download was succesful</returns>
        public bool DownloadUpdate(FileUpdate fileUpdate)
        {
            // Passes false, so installed files that the download replaces are marked "No" instead
            // of being deleted.
            return DownloadUpdate(fileUpdate, false);
        }

        /// <summary>
        /// Download an update to the user's computer. Removes old file if needed.
        /// </summary>
        /// <returns>True if the download was succesful</returns>
        public bool DownloadUpdate(FileUpdate fileUpdate, bool removeReplacement)
        {
            // Returns false without setting LastError when no compare has run or no directory is
            // set.
            bool updateOk = false;
            if (fileTable != null && PathInUserComputer != null && !PathInUserComputer.Equals(String.Empty))
            {
                using (WebClient client = new WebClient())
                {
                    try
                    {
                        client.Headers.Add("User-Agent", Commons.UserAgentValue);
                        // GetTempFileName creates an empty file, so opening it with
                        // FileMode.Append below writes from its start.
                        string tempfile = Path.GetTempFileName();
                        string filename = Path.GetFileName(fileUpdate.Name);
                        // Path.GetFileName drops any folder part of the online name, so every
                        // download lands directly in PathInUserComputer.
                        string newFilePath = PathInUserComputer + "\\" + filename;

                        Stream inputStream = client.OpenRead(fileUpdate.URL);
                        FileStream outputStream = File.Open(tempfile, FileMode.Append);
                        Utility.StreamCopy(inputStream, outputStream);

                        inputStream.Close();
                        outputStream.Flush();
                        outputStream.Close();

                        DateTime newLastWriteTime = fileUpdate.Date;
                        // A date exactly at midnight is moved to 12:00 the same day for the file
                        // timestamps only. For example, 00:00 becomes 12:00, while fileTable still
                        // stores the unshifted date.
                        if (fileUpdate.Date.Hour == 0 && fileUpdate.Date.Minute == 0)
                        {
                            newLastWriteTime = fileUpdate.Date.AddHours(12); // Set to middle of the day to avoid problems in possible time zone changes
                        }

                        FileInfo tempfileInfo = new FileInfo(tempfile);

                        // Only if the filesize matches copy to user's directory
                        if (tempfileInfo.Length != 0 && (fileUpdate.Size == 0 || tempfileInfo.Length == fileUpdate.Size)) 
                        {
                            // The copy overwrites an existing file of the same name; both
                            // timestamps are then set from the online date rather than the
                            // download time.
                            File.Copy(tempfile, newFilePath, true);
                            File.SetCreationTime(newFilePath, newLastWriteTime);
                            File.SetLastWriteTime(newFilePath, newLastWriteTime);

                            // An already known file keeps its UpdateMode; only its name casing and
                            // date are refreshed, and its Replaces list is not processed.
                            if (fileTable.ContainsKey(filename.ToLower()))
                            {
                                fileTable[filename.ToLower()].Name = filename;
                                fileTable[filename.ToLower()].Date = fileUpdate.Date; 
                            }
                            else
                            {
                                // A file new to the table starts with mode "Ask", and only in this
                                // case are the files it replaces handled.
                                FileItem newitem = new FileItem();
                                newitem.Name = filename;
                                newitem.Date = fileUpdate.Date;
                                newitem.UpdateMode = "Ask";
                                fileTable.Add(filename.ToLower(), newitem);
                                IList<string> replacements = fileUpdate.Replaces;

                                if (replacements != null && replacements.Count > 0)
                                {
                                    foreach (string replacement in replacements)
                                    {
                                        if (fileTable.ContainsKey(replacement.ToLower()))
                                        {
                                            FileItem oldFile = fileTable[replacement.ToLower()];
                                            // Replaced files whose mode is "No" are left on disk
                                            // and in the table unchanged.
                                            if (!oldFile.UpdateMode.ToLower().Equals("no"))
                                            {
                                                if (removeReplacement)
                                                {
                                                    // A failed delete is ignored; the old entry then
                                                    // stays in fileTable with its mode unchanged.
                                                    try
                                                    {
                                                        string oldfilename = Path.GetFileName(replacement);
                                                        string oldpath = PathInUserComputer + "\\" + oldfilename;
                                                        File.Delete(oldpath);
                                                        fileTable.Remove(replacement.ToLower());
                                                    } 
                                                    catch (Exception)
                                                    {
                                                    }
                                                }
                                                else
                                                {
                                                    // Marking the old file "No" excludes it from later
                                                    // compares and, once UpdateInfo runs, from later
                                                    // sessions too.
                                                    oldFile.UpdateMode = "No"; // Set as not updated
                                                }                                                
                                            }
                                        }
                                    }
                                }
                            }
                            // Reported as successful even if deleting a replaced file failed.
                            updateOk = true;
                        }
                        else
                        {
                            if (tempfileInfo.Length == 0)
                            {
                                LastError = Resources.DownloadedFileSizeZero;
                            }
                            else
                            {
                                LastError = Resources.FileSizeNotMatch;
                            }
                        }

                        // Reached on both the accepted and the rejected size paths; an exception
                        // thrown earlier skips this cleanup.
                        if (File.Exists(tempfile))
                        {
                            try
                            {
                                File.Delete(tempfile);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure in download, copy or timestamp setting ends up here; the
                        // method then returns false with the exception message in LastError.
                        LastError = e.Message;
                    }
                }
            }
            return updateOk;
        }

        /// <summary>
        /// Get the last write time of the file in the current user installation directory.
        /// </summary>
        /// <param name="fileitem">File name</param>
        /// <returns>Returns default DateTime if the file was not found</returns>
        public DateTime InstalledFileDate(String fileitem)
        {
            // The key is looked up as given, not lowercased, so callers must pass the lowercase
            // file name. A miss, or a call before any compare, returns default(DateTime), which is
            // DateTime.MinValue.
            DateTime wrongdate = new DateTime();
            if (fileTable != null)
            {
                if (fileTable.ContainsKey(fileitem))
                {
                    wrongdate = fileTable[fileitem].Date;
                }
            }
            return wrongdate;
        }

        /// <summary>
        /// Sets whether a file can be updated without some action.
        /// </summary>
        /// <param name="filename">File name including .extension</param>
        /// <param name="mode">Update mode (Ask, Yes, No)</param>
        public void SetUpdateMode(String filename, String mode)
        {
            // Ignored before a compare. An unknown name adds an entry with a default Date, so
            // UpdateInfo will write it with that date.
            if (fileTable != null)
            {
                if (fileTable.ContainsKey(filename.ToLower()))
                {
                    fileTable[filename.ToLower()].UpdateMode = mode;
                }
                else
                {
                    FileItem itemitem = new FileItem();
                    itemitem.Name = filename;
                    itemitem.UpdateMode = mode;
                    fileTable.Add(filename.ToLower(), itemitem);
                }
            }
        }

        /// <summary>
        /// Reset updater info table
        /// </summary>
        public void ResetUpdateModes()
        {
            if (fileTable != null)
            {
                // Only the FileItem objects are changed, not the dictionary itself, so enumerating
                // Keys while assigning stays valid.
                foreach (string key in fileTable.Keys)
                {
                    fileTable[key].UpdateMode = "Ask";
                }
            }
        }

        /// <summary>
        /// Compares BelviLix database updates
        /// </summary>
        public void CompareProductDatabaseUpdates()
        {
            // A null or empty directory throws ApplicationException instead of returning, so
            // CompareUpdates propagates it to the caller.
            if (!String.IsNullOrEmpty(PathInUserComputer))
            {
                // Runs AccessCheck on the directory before any local or online file is read.
                AccessCheck.CheckAllAccess(PathInUserComputer);

                FileItemReader fileItemReader = new FileItemReader();
                fileItemReader.DataDirectory = PathInUserComputer;
                fileItemReader.Extension = ".qpd";
                IList<FileItem> localFiles = fileItemReader.ReadItems();
                // Two local items whose names differ only in case would make Add throw
                // ArgumentException.
                fileTable = new Dictionary<string, FileItem>();

                foreach (FileItem file in localFiles)
                {
                    fileTable.Add(file.Name.ToLower(), file);
                }

                // Every online entry is read from RemoteUrl, which CompareUpdates sets before
                // calling this method.
                IList<FileUpdate> onlineFileList = FileUpdateReader.ReadFileUpdates(this.RemoteUrl);

                foreach (FileUpdate file in onlineFileList)
                {
                    bool convert;
                    // An entry qualifies only if it has the .qpd extension (any case), matches a
                    // selected discipline, and passes VersionMatch for every program entry whose
                    // name equals SelectedProgram.
                    convert = Path.GetExtension(file.Name).ToLower().Equals(".qpd");
                    convert &= DisciplineMatch(file.Disciplines);

                    // The version filter is skipped entirely when either SelectedProgram or
                    // SelectedProgramVersion is empty. Entries for other programs are ignored, and
                    // a file with no entry for the selected program is not version-restricted.
                    if (!String.IsNullOrEmpty(SelectedProgramVersion) && !String.IsNullOrEmpty(SelectedProgram))
                    {
                        if (file.Programs != null)
                        {
                            foreach (ProgramVersion programVersion in file.Programs)
                            {
                                if (!String.IsNullOrEmpty(programVersion.ProgramName)
                                    && programVersion.ProgramName.Equals(SelectedProgram))
                                {
                                    convert &= VersionMatch(programVersion);
                                }
                            }
                        }
                    }

                    if (convert)
                    {
                        bool replacementAlso = false;
                        // Lowercase bare name, so it can be compared with fileTable keys; a
                        // duplicate name in the online list makes one of the Adds below throw.
                        string filename = Path.GetFileName(file.Name).ToLower();
                        if (fileTable.ContainsKey(filename))
                        {
                            FileItem localFile = fileTable[filename];
                            if (!localFile.UpdateMode.ToLower().Equals("no"))
                            {
                                // Only a strictly newer online date counts; equal dates produce no
                                // update.
                                if (localFile.Date < file.Date)
                                {
                                    FileUpdates.Add(filename, file);
                                }
                            }
                        }
                        else
                        {
                            // For example, online "B.qpd" replacing "A.qpd", with a.qpd installed
                            // in mode "Ask", goes into FileReplacements under "b.qpd". If a.qpd
                            // has mode "No", replacementAlso is still set, so B lands in neither
                            // FileReplacements nor FileNewOnes.
                            foreach (string replacement in file.Replaces)
                            {
                                // The ContainsKey check on FileReplacements stops a second Add
                                // when several of the replaced files are installed.
                                if (fileTable.ContainsKey(replacement.ToLower()) && !FileReplacements.ContainsKey(filename))
                                {
                                    // File found in user's directory, can be replaced
                                    replacementAlso = true;
                                    FileItem oldFile = fileTable[replacement.ToLower()];
                                    if (!oldFile.UpdateMode.ToLower().Equals("no"))
                                    {
                                        FileReplacements.Add(filename, file); 
                                    }
                                }                                
                            }
                            if (!replacementAlso)
                            {
                                FileNewOnes.Add(filename, file);
                            }
                        }
                    }
                }
            }
            else
            {
                // SelectedProgram must be non-null here as well; other program values leave the
                // message suffix empty.
                string programText = string.Empty;
                if (SelectedProgram.Equals(ProgramName.BelviLixForAutoCAD))
                {
                    programText = "(BelviLix for AutoCAD)";
                }

                if (SelectedProgram.Equals(ProgramName.BelviLixForRevit))
                {
                    programText = "(BelviLix for Revit)";
                }

                ApplicationException applicationException = new ApplicationException(Resources.CanNotFindProductDatabasePath + programText);
                throw applicationException;
            }
        }

        /// <summary>
        /// Compares updates for 2d symbols
        /// </summary>
        public void Compare2DSymbolsUpdates()
        {
            // Same logic as CompareProductDatabaseUpdates, but it scans and accepts ".mcs" files
            // and reports CanNotFindSymbolsPath when no directory is set.
            if (PathInUserComputer != null && !PathInUserComputer.Equals(String.Empty))
            {
                AccessCheck.CheckAllAccess(PathInUserComputer);

                FileItemReader fileItemReader = new FileItemReader();
                fileItemReader.DataDirectory = PathInUserComputer;
                fileItemReader.Extension = ".mcs";
                IList<FileItem> localFiles = fileItemReader.ReadItems();
                // Replaces any table from an earlier compare, including one built from .qpd files.
                fileTable = new Dictionary<string, FileItem>();
                foreach (FileItem file in localFiles)
                {
                    fileTable.Add(file.Name.ToLower(), file);
                }

                IList<FileUpdate> onlineFileList = FileUpdateReader.ReadFileUpdates(this.RemoteUrl);

                foreach (FileUpdate file in onlineFileList)
                {

                    bool convert;
                    // Same qualification rules as for product databases, but with the .mcs
                    // extension.
                    convert = Path.GetExtension(file.Name).ToLower().Equals(".mcs");
                    convert &= DisciplineMatch(file.Disciplines);

                    if (!String.IsNullOrEmpty(SelectedProgramVersion) && !String.IsNullOrEmpty(SelectedProgram))
                    {
                        if (file.Programs != null)
                        {
                            foreach (ProgramVersion programVersion in file.Programs)
                            {
                                if (!String.IsNullOrEmpty(programVersion.ProgramName)
                                    && programVersion.ProgramName.Equals(SelectedProgram))
                                {
                                    convert &= VersionMatch(programVersion);
                                }
                            }
                        }
                    }


                    if (convert)
                    {
                        bool replacementAlso = false;
                        string filename = Path.GetFileName(file.Name).ToLower();
                        // An installed file is listed only when its mode is not "No" and the
                        // online date is strictly newer.
                        if (fileTable.ContainsKey(filename))
                        {
                            FileItem localFile = fileTable[filename];
                            if (!localFile.UpdateMode.ToLower().Equals("no"))
                            {
                                if (localFile.Date < file.Date)
                                {
                                    FileUpdates.Add(filename, file);
                                }
                            }
                        }
                        else
                        {
                            // A missing installed file either replaces one that is installed or
                            // counts as new; an installed replaced file in mode "No" keeps it out
                            // of both lists.
                            foreach (string replacement in file.Replaces)
                            {
                                string replacementFilename = replacement;
                                if (fileTable.ContainsKey(replacementFilename.ToLower()) && !FileReplacements.ContainsKey(filename))
                                {
                                    // File found in user's directory, can be replaced
                                    replacementAlso = true;
                                    FileItem oldFile = fileTable[replacementFilename.ToLower()];
                                    if (!oldFile.UpdateMode.ToLower().Equals("no"))
                                    {
                                        FileReplacements.Add(filename, file); 
                                    }
                                }
                                
                            }
                            if (!replacementAlso)
                            {
                                FileNewOnes.Add(filename, file);
                            }
                        }
                    }
                }
            }
            else
            {
                // Builds the same program suffix as the product path before throwing.
                string programText = string.Empty;
                if (SelectedProgram.Equals(ProgramName.BelviLixForAutoCAD))
                {
                    programText = "(BelviLix for AutoCAD)";
                }

                if (SelectedProgram.Equals(ProgramName.BelviLixForRevit))
                {
                    programText = "(BelviLix for Revit)";
                }

                ApplicationException applicationException = new ApplicationException(Resources.CanNotFindSymbolsPath + programText);
                throw applicationException;
            }  
        }


        /// <summary>
        /// Check if one of the file's disciplines was selected by the user.
        /// </summary>
        /// <returns>True if IList empty or one of the disciplines was found in user's list</returns>
        private bool DisciplineMatch(IList<String> list)
        {
            // A file listing no disciplines, or a null list, matches every user selection. A
            // non-empty list needs at least one exact, case-sensitive hit: file
            // ["Electrical","Room"] with user ["Room"] gives true, and with an empty user list
            // gives false.
            bool discMatch = false;

            if (list == null)
            {
                list = new List<string>();
            }

            // This assigns the public property as a side effect, so Disciplines is non-null after
            // any compare.
            if (Disciplines == null)
            {
                Disciplines = new List<string>();
            }

            if (list.Count == 0)
            {
                discMatch = true;
            }
            else
            {
                foreach (String s in list)
                {
                    if (Disciplines.Contains(s))
                    {
                        discMatch = true;
                        break;
                    }
                }
            }
            return discMatch;
        }

        /// <summary>
        /// Checks that selected version is in user's range
        /// </summary>
        /// <returns>True if version in chosen BelviLix version range</returns>
        private bool VersionMatch(ProgramVersion version)
        {
            // The selected version is split at the first dot: "5.2" gives major 5, minor 2, and
            // "5" gives major 5, minor 0. int.Parse throws FormatException on parts such as
            // "5.2.1", whose minor part is "2.1". TryParse leaves major at 0 for text without a
            // dot that does not parse.
            bool versionMatch = false;
            int selectedVersionmajor = 0;
            int selectedVersionminor = 0;

            if (!String.IsNullOrEmpty(SelectedProgramVersion))
            {
                if (SelectedProgramVersion.Contains("."))
                {
                    int dotPosition = SelectedProgramVersion.IndexOf(".");
                    string minorString = SelectedProgramVersion.Substring(dotPosition + 1);
                    string majorString = SelectedProgramVersion.Substring(0, dotPosition);
                    selectedVersionmajor = int.Parse(majorString);
                    selectedVersionminor = int.Parse(minorString);
                }
                else
                {
                    int.TryParse(SelectedProgramVersion, out selectedVersionmajor);
                }
            }

            // A major of 0, whether from an unparsable or absent selection or from "0.x", rejects
            // the file outright.
            if (selectedVersionmajor == 0)
            {
                return false;
            }
            else
            {

                // An empty minimum means no lower bound.
                if (String.IsNullOrEmpty(version.ProgramMinVersion))
                {
                    versionMatch = true;
                }
                else
                {
                    if (version.ProgramMinVersion.Contains("."))
                    {
                        int dotPosition = version.ProgramMinVersion.IndexOf(".");
                        string minorString = version.ProgramMinVersion.Substring(dotPosition + 1);
                        string majorString = version.ProgramMinVersion.Substring(0, dotPosition);
                        int minMajor = int.Parse(majorString);
                        int minMinor = int.Parse(minorString);

                        // With selected "5.2", a minimum of "5.1" passes (5 == 5 and 1 <= 2), and
                        // "4.9" passes through the major comparison.
                        if (minMajor == selectedVersionmajor 			// major are equal 
                            && minMinor <= selectedVersionminor) 	// minor is same or lower
                        {
                            versionMatch = true;
                        }
                        else if (minMajor < selectedVersionmajor)
                        {
                            versionMatch = true;
                        }
                    }
                }

                // An empty maximum means no upper bound. With selected "5.2", a maximum of "5.1"
                // fails (5 == 5 and 1 < 2), "4.9" fails by major, and "6.0" keeps the result from
                // the minimum check.
                if (!String.IsNullOrEmpty(version.ProgramMaxVersion))
                {
                    if (version.ProgramMaxVersion.Contains("."))
                    {
                        int dotPosition = version.ProgramMaxVersion.IndexOf(".");
                        string minorString = version.ProgramMaxVersion.Substring(dotPosition + 1);
                        string majorString = version.ProgramMaxVersion.Substring(0, dotPosition);
                        int maxMajor = int.Parse(majorString);
                        int maxMinor = int.Parse(minorString);

                        if (maxMajor == selectedVersionmajor  			// major are equal
                            && maxMinor < selectedVersionminor) 		// selected minor is higher than max
                        {
                            versionMatch = false;
                        }
                        else if (maxMajor < selectedVersionmajor)
                        {
                            versionMatch = false;
                        }
                    }
                }

                return versionMatch;
            }
        }
    }
}
