// Stand-in for the cloud storage server behind the report upload endpoint and the software update site (a blob store
// reached over HTTP). It serves one folder on the address of the endpoint that a setting names (loopback only):
// containers are the folder's sub-folders, blobs their files.
//   GET  folder      200, the names in it, one a line (the connectivity request)
//   GET  file        200, its bytes with their length; 404 if there is no such file
//   PUT  file        201, stores the body under the name; 404 if the container folder is missing, 400 without a name,
//                    409 if the name is a folder
//   a ".." name      403; other methods 405
// Settings (environment): PERCEPTION_CLOUD_ENDPOINT (e.g. http://127.0.0.1:8765/reports/), PERCEPTION_CLOUD_STORAGE (the folder).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace CloudStorage
{
	public sealed class CloudStorageServer : IDisposable
	{
		public const string EndpointSetting = "PERCEPTION_CLOUD_ENDPOINT";
		public const string StorageSetting = "PERCEPTION_CLOUD_STORAGE";

		readonly HttpListener m_Listener = new HttpListener();
		readonly string m_Root;

		/// <summary>Starts serving the folder at the endpoint's scheme, host and port.</summary>
		public CloudStorageServer(Uri endpoint, string root)
		{
			if (!IPAddress.IsLoopback(IPAddress.Parse(endpoint.Host)))
				throw new ArgumentException("the cloud storage stand-in serves loopback addresses only: " + endpoint);
			m_Root = Path.GetFullPath(root);
			m_Listener.Prefixes.Add(endpoint.GetLeftPart(UriPartial.Authority) + "/");
			m_Listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "CloudStorageServer" }.Start();
		}

		public void Dispose()
		{
			m_Listener.Close();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = m_Listener.GetContext();
				}
				catch (Exception)
				{
					return; // closed
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			try
			{
				string[] names = context.Request.Url.AbsolutePath.Split('/').Skip(1).Select(Uri.UnescapeDataString).ToArray();
				string path = Path.Combine(new[] { m_Root }.Concat(names.Where(n => n.Length > 0)).ToArray());
				if (names.Any(n => n == ".." || n.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0))
					response.StatusCode = 403;
				else if (context.Request.HttpMethod == "GET")
					Get(path, response);
				else if (context.Request.HttpMethod == "PUT")
					Put(path, names.Last(), context.Request, response);
				else
					response.StatusCode = 405;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("CloudStorageServer: {0}", e.Message);
				response.StatusCode = 500;
			}
			finally
			{
				response.Close();
			}
		}

		static void Get(string path, HttpListenerResponse response)
		{
			if (Directory.Exists(path))
			{
				byte[] list = Encoding.UTF8.GetBytes(string.Join("\n", Directory.GetFileSystemEntries(path).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal)));
				response.ContentType = "text/plain; charset=utf-8";
				response.ContentLength64 = list.Length;
				response.OutputStream.Write(list, 0, list.Length);
			}
			else if (File.Exists(path))
			{
				using (FileStream file = File.OpenRead(path))
				{
					response.ContentType = "application/octet-stream";
					response.ContentLength64 = file.Length;
					file.CopyTo(response.OutputStream);
				}
			}
			else
				response.StatusCode = 404;
		}

		static void Put(string path, string name, HttpListenerRequest request, HttpListenerResponse response)
		{
			if (name.Length == 0)
				response.StatusCode = 400;
			else if (!Directory.Exists(Path.GetDirectoryName(path)))
				response.StatusCode = 404;
			else if (Directory.Exists(path))
				response.StatusCode = 409;
			else
			{
				using (FileStream file = File.Create(path))
					request.InputStream.CopyTo(file);
				response.StatusCode = 201;
			}
		}

		/// <summary>Serves PERCEPTION_CLOUD_STORAGE at PERCEPTION_CLOUD_ENDPOINT until the process is stopped.</summary>
		static int Main()
		{
			string endpoint = Environment.GetEnvironmentVariable(EndpointSetting);
			string storage = Environment.GetEnvironmentVariable(StorageSetting);
			if (endpoint == null || storage == null)
			{
				Console.Error.WriteLine("usage: {0}=http://127.0.0.1:PORT/container/ {1}=FOLDER mono CloudStorageServer.exe", EndpointSetting, StorageSetting);
				return 2;
			}
			using (new CloudStorageServer(new Uri(endpoint), storage))
			{
				Console.WriteLine("serving {0} at {1}", storage, endpoint);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
