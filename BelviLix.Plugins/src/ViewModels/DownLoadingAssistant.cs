/*
 * Fetches the DXF files named by an AHU project's units and their children. RunDownload collects
 * the names, DownloadFiles prefixes each with DownloadUri and queues it, and DownloadFile empties
 * the queue, saving each file under DownloadPath with the URL's last segment as its name.
 */
using BrivoLin.ViewModels;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace BelviLix.Plugins.ViewModels
{
    using BelviLix.Plugins.Models.AHU;

    public class DownLoadingAssistant : VMBase
    {
        private ConcurrentQueue<string> downloadUrls = new ConcurrentQueue<string>();

        public DownLoadingAssistant()
        {
        }

        public string DownloadUri { get; set; }

        public string DownloadPath { get; set; }

        public AhuProject Project { get; set; }

        /// <summary>
        /// Returns false and fetches nothing when DownloadUri, DownloadPath or Project is missing.
        /// </summary>
        public bool RunDownload()
        {
            if (string.IsNullOrEmpty(this.DownloadUri) || string.IsNullOrEmpty(this.DownloadPath) || this.Project == null)
            {
                return false;
            }

            List<string> downloadables = new List<string>();

            this.Project.Ahus.ForEach((ahu) =>
                {
                    // A child's DXF file is only collected when its parent AHU has one.
                    if (!string.IsNullOrEmpty(ahu.DxfFileName))
                    {
                        downloadables.Add(ahu.DxfFileName);
                        ahu.Childs.ForEach(child =>
                            {
                                if (!string.IsNullOrEmpty(child.DxfFileName))
                                {
                                    downloadables.Add(child.DxfFileName);
                                }
                            });
                    }
                }
            );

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

        /// <summary>
        /// A failed download throws out to the caller and leaves the rest of the queue unfetched.
        /// The target path is DownloadPath plus the file name, with no separator added.
        /// </summary>
        private void DownloadFile()
        {
            while (this.downloadUrls.Any())
            {
                WebClient client = new WebClient();

                string url = string.Empty;

                if(this.downloadUrls.TryDequeue(out url))
                {
                    string filename = Path.GetFileName(url);

                        client.DownloadFile(url, this.DownloadPath + filename);
                }
            }
        }
    }
}
