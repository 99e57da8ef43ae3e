using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using CloudStorage;
using Perception.Cloud;
using SELDAVIKReporting;

namespace Perception.Example
{
	static partial class Commands
	{
		/// <summary>upload &lt;files and folders…&gt;: zips them, encrypts the archive and uploads it as one report to the endpoint
		/// PERCEPTION_CLOUD_ENDPOINT names, its AES key wrapped with the RSA public key (XML) in the file PERCEPTION_CLOUD_PUBLIC_KEY
		/// names; without that setting the run makes a key pair, keeps the private key and reads the uploaded report back.</summary>
		static int upload(string[] args)
		{
			string endpoint = Environment.GetEnvironmentVariable(CloudStorageServer.EndpointSetting);
			if (args.Length < 1 || endpoint == null)
			{
				Console.Error.WriteLine("usage: {0}=http://127.0.0.1:PORT/container/ upload <files and folders…>", CloudStorageServer.EndpointSetting);
				return 2;
			}
			string keyFile = Environment.GetEnvironmentVariable("PERCEPTION_CLOUD_PUBLIC_KEY");
			RSACryptoServiceProvider runKey = keyFile == null ? new RSACryptoServiceProvider(2048) : null;
			string publicKey = keyFile == null ? runKey.ToXmlString(false) : File.ReadAllText(keyFile);
			using (CloudStorageHost.Start(endpoint))
			{
				SELDAVIKReport report = new SELDAVIKReport { EndpointURI = endpoint, QueuedFiles = args.Select(a => Path.GetFullPath(a)).ToList() };
				report.Metadata["Machine"] = Environment.MachineName;
				report.Metadata["Files"] = string.Join(";", args);
				SELDAVIKReportUploader uploader = new SELDAVIKReportUploader(new SELDAVIKZipManager(), new SELDAVIKAesCryptoManager(publicKey), new SELDAVIKHttpCloudManager(endpoint));
				uploader.ProgressStateChanged += (s, state) => Console.WriteLine("state: {0}", state);
				SELDAVIKReportUploader.UploadResult result = uploader.StartUpload(report).Result;
				Console.WriteLine("result: {0}, report {1}", result, report.ReportIdentifier);
				if (result != SELDAVIKReportUploader.UploadResult.SUCCESS)
					return 1;
				if (runKey == null)
					return 0;
				// the receiver's part: unwrap the key, decrypt and unzip the archive
				using (WebClient web = new WebClient())
				using (Aes aes = Aes.Create())
				{
					string[] key = web.DownloadString(endpoint + report.ReportIdentifier + ".key").Split('\n');
					aes.IV = runKey.Decrypt(Convert.FromBase64String(key[0]), true);
					aes.Key = runKey.Decrypt(Convert.FromBase64String(key[1]), true);
					byte[] encrypted = web.DownloadData(endpoint + report.ReportIdentifier + ".enc");
					string folder = Path.Combine(Path.GetTempPath(), report.ReportIdentifier);
					File.WriteAllBytes(folder + ".zip", aes.CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length));
					Console.WriteLine("metadata: {0}", web.DownloadString(endpoint + report.ReportIdentifier + ".txt").Replace("\n", "; "));
					if (!new SELDAVIKZipManager().DecompressArchive(folder + ".zip", folder))
						return 1;
					foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
						Console.WriteLine("  decrypted: {0} ({1} bytes)", file.Substring(folder.Length + 1), new FileInfo(file).Length);
					File.Delete(folder + ".zip");
					Directory.Delete(folder, true);
				}
			}
			return 0;
		}
	}

	/// <summary>Starts the cloud storage stand-in on a URL's address when PERCEPTION_CLOUD_STORAGE names the folder it serves.</summary>
	static class CloudStorageHost
	{
		/// <returns>the running stand-in, or null when the setting is not given (a server already answers there)</returns>
		public static IDisposable Start(string url)
		{
			string storage = Environment.GetEnvironmentVariable(CloudStorageServer.StorageSetting);
			if (storage == null)
				return null;
			// the container the URL names
			Directory.CreateDirectory(Path.GetDirectoryName(storage + new Uri(url).AbsolutePath));
			return new CloudStorageServer(new Uri(url), storage);
		}
	}
}
