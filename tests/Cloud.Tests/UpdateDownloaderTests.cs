/*
 * Checks the update downloader against the local cloud storage server. A GET request returns a
 * served file's text. A file download runs asynchronously and reports progress and completion
 * through events. A missing file gives empty text plus an error line on stderr.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Perception.Cloud.SoftwareUpdate;
using Xunit;

namespace Cloud.Tests
{
	public class UpdateDownloaderTests
	{
		[Fact]
		public void PerformGETRequest_GivesTheManifest_StartDownloadFile_WritesTheFileWithProgress()
		{
			using (Scratch scratch = new Scratch().Start())
			{
				File.WriteAllText(Path.Combine(scratch.Storage, "manifest.xml"), "<update version=\"2.0\"/>");
				// The bytes cycle through every value, so a reordered or dropped chunk makes the
				// final comparison fail.
				byte[] setup = Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray();
				File.WriteAllBytes(Path.Combine(scratch.Storage, "setup.exe"), setup);
				SELDAVIKUpdateDownloader downloader = new SELDAVIKUpdateDownloader();

				Assert.Equal("<update version=\"2.0\"/>", downloader.PerformGETRequest(scratch.BaseUri + "manifest.xml"));

				List<int> progress = new List<int>();
				AsyncCompletedEventArgs completed = null;
				ManualResetEventSlim done = new ManualResetEventSlim();
				// Progress events may arrive on another thread, so the list is locked both here
				// and where it is read.
				downloader.DownloadProgressChanged += (s, p) => { lock (progress) progress.Add(p); };
				downloader.DownloadComplete += (s, e) => { completed = e; done.Set(); };
				string saved = Path.Combine(scratch.Folder, "setup.exe");
				downloader.StartDownloadFile(new Uri(scratch.BaseUri + "setup.exe"), saved, CancellationToken.None);

				// Waits up to 20 seconds for DownloadComplete. A null Error, identical bytes and a
				// highest progress of 100 together show the whole file arrived.
				Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
				Assert.Null(completed.Error);
				Assert.Equal(setup, File.ReadAllBytes(saved));
				lock (progress)
					Assert.Equal(100, progress.Max());
			}
		}

		[Fact]
		public void PerformGETRequest_GivesEmptyTextAndLogsAnErrorForAMissingManifest()
		{
			using (Scratch scratch = new Scratch().Start())
			{
				TextWriter stderr = Console.Error;
				StringWriter log = new StringWriter();
				// Stderr is swapped only around the call and restored in finally, so later output
				// reaches the real stream again.
				Console.SetError(log);
				try
				{
					Assert.Equal("", new SELDAVIKUpdateDownloader().PerformGETRequest(scratch.BaseUri + "manifest.xml"));
				}
				finally
				{
					Console.SetError(stderr);
				}
				Assert.Contains("ERROR HTTP request " + scratch.BaseUri + "manifest.xml failed (404 NotFound)", log.ToString());
			}
		}
	}
}
