using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CloudStorage;
using Xunit;

// The logger writes to the process's stderr, which one test captures; the tests share it, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cloud.Tests
{
	/// <summary>A scratch folder, and the cloud storage stand-in serving its "storage" sub-folder on a free loopback port.</summary>
	public sealed class Scratch : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "Cloud.Tests." + Guid.NewGuid().ToString("N"));
		public readonly string Storage;
		public readonly string BaseUri = "http://127.0.0.1:" + FreePort() + "/";
		CloudStorageServer m_Server;

		public Scratch()
		{
			Storage = Directory.CreateDirectory(Path.Combine(Folder, "storage")).FullName;
		}

		public Scratch Start()
		{
			m_Server = new CloudStorageServer(new Uri(BaseUri), Storage);
			return this;
		}

		public string Write(string relativePath, string text)
		{
			string path = Path.Combine(Folder, relativePath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		public static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public void Dispose()
		{
			m_Server?.Dispose();
			Directory.Delete(Folder, true);
		}
	}
}
