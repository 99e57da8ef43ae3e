/*
 * Drives the report uploader end to end, against the local cloud storage server or a fake cloud.
 * The upload zips the queued files, encrypts them and sends them, and the tests check what lands
 * in storage, which progress states are raised and which result comes back. Report builds a report
 * with one file and one folder queued. Upload wires a fresh uploader to the given cloud and
 * collects its state changes, and Staged lists leftover files named after the report. One receiver
 * key pair is shared by all tests, so the stored key can be unwrapped with its private half.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using Perception.Cloud;
using Perception.Cloud.Interfaces;
using SELDAVIKReporting;
using Xunit;
using State = Perception.Cloud.SELDAVIKReportUploader.ProgressState;
using Result = Perception.Cloud.SELDAVIKReportUploader.UploadResult;

namespace Cloud.Tests
{
	public class ReportUploaderTests
	{
		/// <summary>
		/// The uploader gets only the public XML of this 2048-bit pair. The first test unwraps the
		/// IV and key with the private half, using OAEP padding (the true argument to Decrypt).
		/// </summary>
		static readonly RSACryptoServiceProvider s_Receiver = new RSACryptoServiceProvider(2048);
		/// <summary>
		/// The tests look here for files starting with the report's identifier, which must be gone
		/// once an upload has finished.
		/// </summary>
		static readonly string s_Staging = Path.Combine(Path.GetTempPath(), "clouduploadtool");

		static SELDAVIKReport Report(Scratch scratch, string container)
		{
			// The container becomes a folder name under the server's storage. The first test
			// creates "reports"; "missing" is never created, so the server refuses that upload.
			SELDAVIKReport report = new SELDAVIKReport { EndpointURI = scratch.BaseUri + container + "/" };
			report.QueuedFiles.Add(scratch.Write("in/run.cfg", "config"));
			// The folder holding a.log is queued rather than the file, so the archive must carry
			// it as logs/a.log, while run.cfg, queued as a file, sits at the root.
			report.QueuedFiles.Add(Path.GetDirectoryName(scratch.Write("in/logs/a.log", "log")));
			report.Metadata["Product"] = "Perception";
			return report;
		}

		static Result Upload(SELDAVIKReport report, ICloudManager cloud, List<State> states)
		{
			SELDAVIKReportUploader uploader = new SELDAVIKReportUploader(new SELDAVIKZipManager(), new SELDAVIKAesCryptoManager(s_Receiver.ToXmlString(false)), cloud);
			uploader.ProgressStateChanged += (s, state) => states.Add(state);
			// Blocks on the upload task, so the test sees the final result and the collected
			// states synchronously.
			return uploader.StartUpload(report).Result;
		}

		static string[] Staged(SELDAVIKReport report)
		{
			// A staging folder that does not exist counts as no staged files.
			return Directory.Exists(s_Staging) ? Directory.GetFiles(s_Staging, report.ReportIdentifier + "*") : new string[0];
		}

		[Fact]
		public void StartUpload_StoresTheEncryptedArchiveItsMetadataAndTheWrappedKey()
		{
			using (Scratch scratch = new Scratch().Start())
			{
				Directory.CreateDirectory(Path.Combine(scratch.Storage, "reports"));
				SELDAVIKReport report = Report(scratch, "reports");
				List<State> states = new List<State>();

				Assert.Equal(Result.SUCCESS, Upload(report, new SELDAVIKHttpCloudManager(scratch.BaseUri), states));

				// A successful upload ends in IDLE after SUCCESS; the failing upload in the next
				// test stops at ERROR instead.
				Assert.Equal(new List<State> { State.ZIPPING, State.ENCRYPTING, State.UPLOADING, State.SUCCESS, State.IDLE }, states);
				string stored = Path.Combine(scratch.Storage, "reports", report.ReportIdentifier);
				Assert.Equal("Product=Perception", File.ReadAllText(stored + ".txt"));
				// Two base64 lines: the RSA-wrapped IV first, then the wrapped AES key.
				string[] key = File.ReadAllText(stored + ".key").Split('\n');
				Assert.Equal(2, key.Length);
				byte[] encrypted = File.ReadAllBytes(stored + ".enc");
				using (Aes aes = Aes.Create())
				{
					aes.IV = s_Receiver.Decrypt(Convert.FromBase64String(key[0]), true);
					aes.Key = s_Receiver.Decrypt(Convert.FromBase64String(key[1]), true);
					// Decrypting with the unwrapped IV and key must give a readable zip, which
					// shows the .enc file is the AES-encrypted archive.
					byte[] zip = aes.CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length);
					using (ZipArchive archive = new ZipArchive(new MemoryStream(zip)))
						Assert.Equal(new[] { "logs/a.log", "run.cfg" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n));
				}
				Assert.Empty(Staged(report));
			}
		}

		[Fact]
		public void StartUpload_WithTheServerDownGivesNoConnection_ARefusedFileGivesItsResultAndLeavesNoStagingFiles()
		{
			// Start is not called yet, so nothing listens on BaseUri. The connectivity check fails
			// before any stage begins, and no state is raised.
			using (Scratch scratch = new Scratch())
			{
				List<State> states = new List<State>();
				Assert.Equal(Result.NO_CONNECTION, Upload(Report(scratch, "reports"), new SELDAVIKHttpCloudManager(scratch.BaseUri), states));
				Assert.Empty(states);

				scratch.Start();
				// No storage folder named "missing" exists. The refusal comes only after zipping
				// and encrypting and maps to FILE_NOT_FOUND.
				SELDAVIKReport report = Report(scratch, "missing");
				Assert.Equal(Result.FILE_NOT_FOUND, Upload(report, new SELDAVIKHttpCloudManager(scratch.BaseUri), states));
				Assert.Equal(new List<State> { State.ZIPPING, State.ENCRYPTING, State.UPLOADING, State.ERROR }, states);
				Assert.Empty(Staged(report));
				// The refused upload must leave nothing in storage either.
				Assert.Empty(Directory.GetFileSystemEntries(scratch.Storage));
			}
		}

		/// <summary>Connected; refuses every file with one result.</summary>
		class RefusingCloud : ICloudManager
		{
			public CloudResult Result;
			public bool CheckConnectivity() { return true; }
			public CloudResult UploadFile(string file, string uri) { return Result; }
		}

		[Fact]
		public void StartUpload_MapsEachCloudResultToItsUploadResult()
		{
			// Pairs each CloudResult with the UploadResult it must map to. The undefined value 99
			// must fall through to UNKNOWN.
			var expected = new Dictionary<CloudResult, Result>
			{
				{ CloudResult.UNAUTHORIZED, Result.UNAUTHORIZED },
				{ CloudResult.BAD_SAS_TOKEN, Result.BAD_SAS_REQUEST_URL },
				{ CloudResult.BAD_REQUEST, Result.BAD_REQUEST },
				{ CloudResult.FORBIDDEN, Result.FORBIDDEN },
				{ CloudResult.NOT_FOUND, Result.FILE_NOT_FOUND },
				{ CloudResult.UNKNOWN_SERVER_ERROR, Result.UNKNOWN_SERVER_ERROR },
				{ (CloudResult)99, Result.UNKNOWN },
			};
			// The server is never started, since RefusingCloud reports itself connected; one
			// scratch folder serves every case.
			using (Scratch scratch = new Scratch())
				foreach (var pair in expected)
					Assert.Equal(pair.Value, Upload(Report(scratch, "reports"), new RefusingCloud { Result = pair.Key }, new List<State>()));
		}
	}
}
