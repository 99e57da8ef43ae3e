/*
 * Shares one temporary folder, one user-settings location and the loaded module options among
 * every test class in the ConfigurationManager collection, and writes configuration files into
 * that folder. xUnit builds the fixture once for the collection, so the constructor runs before
 * the first test and Dispose deletes the folder after the last.
 */
using System;
using System.IO;
using Xunit;

namespace ConfigurationManager.Tests
{
	// The options file beside the program, user settings in a folder of their own, and a sample configuration:
	// a mainframe without recorders before one with a recorder.
	public class ConfigurationManagerFixture : IDisposable
	{
		public const string Sample = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Mainframes>
  <Mainframe><MainframeType>2</MainframeType><NetworkName>Portable</NetworkName><SerialNumber>SN2002</SerialNumber><IPAddress>127.0.0.2</IPAddress><DHCP>0</DHCP><Revision>2</Revision><ExtendedNetwork>-1</ExtendedNetwork></Mainframe>
  <Mainframe><MainframeType>0</MainframeType><NetworkName>Tower</NetworkName><SerialNumber>SN1001</SerialNumber><IPAddress>127.0.0.3</IPAddress><DHCP>0</DHCP>
    <Recorders><Recorder><RecorderType>1</RecorderType><ChannelCount>16</ChannelCount><AmplifierType>1</AmplifierType><Slot>2</Slot><MaxSampleRate>100000</MaxSampleRate><NumSlots>1</NumSlots><SerialNumber>R100</SerialNumber><MemoryLength>256</MemoryLength></Recorder></Recorders>
  </Mainframe>
</Mainframes>";

		/// <summary>
		/// A new Guid per run gives each run a folder of its own in the temp directory.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "cm-tests-" + Guid.NewGuid().ToString("N"));

		public ConfigurationManagerFixture()
		{
			Directory.CreateDirectory(Folder);
			// Settings written under XDG_DATA_HOME go below the temporary folder and are deleted
			// with it.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "settings"));
			// Tests read the options through Program.m_ConfigOptions.
			Program.m_ConfigOptions = ConfigurationOptions.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigurationOptions.xml"));
		}

		/// <summary>
		/// Without content, writes the Sample, so each test gets its own copy under the name it
		/// passes.
		/// </summary>
		public string Write(string name, string content = Sample)
		{
			string path = Path.Combine(Folder, name);
			File.WriteAllText(path, content);
			return path;
		}

		public void Dispose()
		{
			Directory.Delete(Folder, true);
		}
	}

	[CollectionDefinition("ConfigurationManager")]
	public class ConfigurationManagerCollection : ICollectionFixture<ConfigurationManagerFixture>
	{
	}
}
