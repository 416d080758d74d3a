using System;
using System.Collections.Generic;
using System.IO;
using BelviLix.PluginManager.PluginManagerLib.Constants;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class Utility
    {

        /// <summary>
        /// Copies from the current position of input to its end in 4096-byte chunks; neither stream
        /// is flushed, rewound or closed.
        /// </summary>
        public static void StreamCopy(Stream input, Stream output)
        {
            int c = 0;
            var buffer = new byte[4096];
            while ((c = input.Read(buffer, 0, 4096)) > 0) 
                output.Write(buffer, 0, c);
        }


        /// <summary>
        /// Builds a new list on every call, in declaration order, so callers may change it freely.
        /// </summary>
        public static IList<string> AllDisciplines()
        {
            List<string> list = new List<string>();

            list.Add(Discipline.Ventilation);
            list.Add(Discipline.HeatingAndPiping);
            list.Add(Discipline.Sprinklers);
            list.Add(Discipline.Sewerage);
            list.Add(Discipline.Electrical);
            list.Add(Discipline.TeleData);
            list.Add(Discipline.BuildingAutomation);
            list.Add(Discipline.Room);
            list.Add(Discipline.SystemDesigner);
            list.Add(Discipline.CircuitDesigner);

            return list;
        }

        /// <summary>
        /// Decodes %XY escapes in place: the write index never passes the read index, so one array
        /// serves both. Each escape becomes one char in 0-255, e.g. "%41" gives 4*16+1 = 65, 'A'.
        /// </summary>
        public static string HttpUrlDecode(String url)
        {
            int decodedBytes = 0;
            int byteCount = 0;
            char[] decodedBytes2 = url.ToCharArray();
            while (byteCount < url.Length)
            {
                if (decodedBytes2[byteCount] == '%')
                {
                    // Both hex digits must lie before the end of the string.
                    if (byteCount + 2 < url.Length)
                    {
                        // decode a '%xy' sequence
                        char h1 = decodedBytes2[byteCount + 1];
                        char h2 = decodedBytes2[byteCount + 2];
                        int d1 = HexCharToInt32(h1);
                        int d2 = HexCharToInt32(h2);

                        // Zero needs no shift, and -1 must stay negative for the check below.
                        if (d1 > 0)
                        {
                            d1 = d1 * 16;
                        }

                        if (d1 >= 0 && d2 >= 0)
                        {
                            d1 = d1 + d2;

                            // decode %XY
                            decodedBytes2[decodedBytes++] = (char)d1;

                            // move pointer beyond escape sequence
                            byteCount += 2;
                        }
                    }
                }
                else
                {
                    decodedBytes2[decodedBytes++] = decodedBytes2[byteCount];
                }

                byteCount++;
            }

            return new string(decodedBytes2, 0, decodedBytes);
        }

        /// <summary>
        /// Get files with file path.
        /// </summary>
        public static string[] GetFiles(string path, string searchPattern)
        {
            // Searches all subdirectories and returns full paths, or an empty array when nothing
            // matches.
            string[] files = Directory.GetFiles(path, searchPattern, SearchOption.AllDirectories);
            return files;
        }

        /// <summary>
        /// Tries to open the file. Returns true if it fails and false if not (not quaranteed that the file is not locked).
        /// </summary>
        /// <param name="file">file info object</param>
        /// <returns>True if can not access file</returns>
        public static bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                // FileShare.None fails while any other handle is open on the file, which is what
                // marks it as in use.
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }



        /// <summary>
        /// Returns 0-15 for a hex digit of either case, -1 otherwise.
        /// </summary>
        private static int HexCharToInt32(char hex)
        {
            int result = -1;    // '-1' indicates a decoding error
            int c = (int)hex;

            if (c >= '0' && c <= '9')
                result = c - '0';

            if (c >= 'a' && c <= 'f')
                result = c - 'a' + 10;

            if (c >= 'A' && c <= 'F')
                result = c - 'A' + 10;

            return result;
        }
    }
}
