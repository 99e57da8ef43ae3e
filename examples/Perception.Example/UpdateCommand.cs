/*
 * Fetches and prints an update manifest, then downloads the file named by the second argument into
 * the temp folder under its own name, printing progress, and waits on an event for the completion
 * handler before checking its error; exit codes are 2 for missing arguments, 1 for an empty
 * manifest or failed download, else 0.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Perception.Cloud.SoftwareUpdate;

namespace Perception.Example
{
	static partial class Commands
	{
		/// <summary>update &lt;manifest url&gt; &lt;file url&gt;: fetches the update manifest and prints it, then downloads the update
		/// file into the temp folder with its progress.</summary>
		static int update(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: update <manifest url> <file url>");
				return 2;
			}
			using (CloudStorageHost.Start(args[0]))
			{
				SELDAVIKUpdateDownloader downloader = new SELDAVIKUpdateDownloader();
				string manifest = downloader.PerformGETRequest(args[0]);
				Console.WriteLine("manifest: {0}", manifest);
				if (manifest == "")
					return 1;
				Uri file = new Uri(args[1]);
				string savePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(file.LocalPath));
				// Starting below zero lets a first report of 0% print; later reports print only
				// when higher, so reports of 0, 5, 5, 3, 7 show 0, 5, 7.
				int shown = -1;
				AsyncCompletedEventArgs completed = null;
				ManualResetEvent done = new ManualResetEvent(false);
				downloader.DownloadProgressChanged += (s, percent) =>
				{
					lock (downloader) // the events come from several threads
						if (percent > shown)
							Console.WriteLine("progress: {0}%", shown = percent);
				};
				downloader.DownloadComplete += (s, e) => { completed = e; done.Set(); };
				downloader.StartDownloadFile(file, savePath, CancellationToken.None);
				done.WaitOne();
				if (completed.Error != null)
				{
					Console.WriteLine("download failed: {0}", completed.Error.Message);
					return 1;
				}
				Console.WriteLine("downloaded {0} ({1} bytes)", savePath, new FileInfo(savePath).Length);
			}
			return 0;
		}
	}
}
