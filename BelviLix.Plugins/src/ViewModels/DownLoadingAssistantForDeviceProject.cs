/*
 * Fetches the database files named by a device project's devices. RunDownload collects every
 * non-empty DatabaseFileName, DownloadFiles prefixes each with DownloadUri and queues it, and
 * DownloadFile saves each file into DownloadPath under the URL's last segment.
 */
using BelviLix.Plugins.Models.Device;
using BrivoLin.ViewModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace BelviLix.Plugins.ViewModels
{
    public class DownLoadingAssistantForDeviceProject : VMBase
    {
        private ConcurrentQueue<string> downloadUrls = new ConcurrentQueue<string>();

        public DownLoadingAssistantForDeviceProject()
        {
        }

        public string DownloadUri { get; set; }

        public string DownloadPath { get; set; }

        public DeviceProject Project { get; set; }

        /// <summary>
        /// Returns false without downloading when DownloadUri, DownloadPath or Project is missing,
        /// as happens when the device deserialization gave null.
        /// </summary>
        public bool RunDownload()
        {
            if (string.IsNullOrEmpty(this.DownloadUri) || string.IsNullOrEmpty(this.DownloadPath) || this.Project == null)
            {
                return false;
            }

            List<string> downloadables = new List<string>();

            foreach (PluginDevice item in this.Project.Devices)
            {
                if (!string.IsNullOrEmpty(item.DatabaseFileName))
                {
                    downloadables.Add(item.DatabaseFileName);
                }
            }

            this.DownloadFiles(downloadables);
            return true;
        }

        private void DownloadFiles(IEnumerable<string> urls)
        {
            foreach (var url1 in urls)
            {
                this.downloadUrls.Enqueue(this.DownloadUri + url1);
            }

            this.DownloadFile();
        }

        private void DownloadFile()
        {
            // Declared outside the loop so that the error message can name the file being fetched.
            string filename = string.Empty;

            while (this.downloadUrls.Any())
            {
                WebClient client = new WebClient();

                try
                {
                    string url = string.Empty;

                    if (this.downloadUrls.TryDequeue(out url))
                    {
                        filename = Path.GetFileName(url);

                        client.DownloadFile(url, this.DownloadPath + filename);
                    }
                }
                catch (Exception ex)
                {
                    // The first failure is rethrown with the file name attached and stops the
                    // remaining downloads.
                    throw new Exception("Cannot load file: " + filename, ex);
                }
            }
        }
    }
}
