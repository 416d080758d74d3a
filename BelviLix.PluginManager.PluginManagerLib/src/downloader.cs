/*
 * Downloads an install package into a directory and checks the result by size. Failure is reported
 * through a false return and LastError rather than exceptions. FilePath records the local path
 * chosen for the latest attempt and is set before the transfer starts.
 */
using System;
using System.IO;
using System.Net;

namespace BelviLix.PluginManager.PluginManagerLib
{
	public class Downloader
	{
		public string LastError { get; set; }

		public IDownloadProgressListener ProgressListener { get; set; }

        public string FilePath { get; set; }

        public bool Download(InstallPack pack, string path, bool overWrite = false)
		{
            bool success = false;
			using (WebClient client = new WebClient())
			{
				try
				{
                    // Any exception, whether a failed permission demand, a bad URL or a network
                    // error, is caught below and its message stored in LastError.
                    AccessCheck.CheckWriteAccess(path);
					client.Headers.Add(Commons.UserAgent, Commons.UserAgentValue);
					string filename = Path.GetFileNameWithoutExtension(pack.FileName);
					string extension = Path.GetExtension(pack.FileName);
					string localFilepath = path + "\\" + filename + extension;
					if (!overWrite)
					{
						// Without overWrite, a taken name gets a numbered suffix starting at 2:
						// setup.msi becomes setup (2).msi, then setup (3).msi.
						int run = 2;
						while (File.Exists(localFilepath))
						{
							localFilepath = path + "\\" + filename + " (" + run + ")" + extension;
							run++;
						}
					}

				    FilePath = localFilepath;
					client.DownloadFile(new Uri(pack.URL), localFilepath);

					FileInfo downloadedFile = new FileInfo(localFilepath);
					// A FileSize of zero skips the size comparison, but an empty download always
					// fails.
					if (downloadedFile.Length != 0 && (pack.FileSize == 0 || downloadedFile.Length == pack.FileSize))
					{
						success = true;
					}
					else
					{
						if (downloadedFile.Length != 0)
						{
                            LastError = Properties.Resources.FileSizeNotMatch;
                        }
						else
						{
                            LastError = Properties.Resources.DownloadedFileSizeZero;
						}
					}
				}
				catch (Exception e)
				{
					LastError = e.Message;
				}
			}
            return success;
		}


        /// <summary>
        /// Copies in 4 KB chunks and, when a listener is set, reports the running byte total after
        /// each chunk, for example 4096 then 8192.
        /// </summary>
        private void StreamCopy(Stream input, Stream output)
		{
			long total = 0;
			int len = 0;
			const int bufferSize = 1024*4;
			byte[] buffer = new byte[bufferSize];

			while ((len = input.Read(buffer, 0, bufferSize)) > 0)
			{
				output.Write(buffer, 0, len);
				total += len;
				if (ProgressListener != null)
				{
					ProgressListener.CurrentProgressStatus(total);
				}
			}
		}
	}
}
