/*
 * Checks the model classes without the main form: loading and saving a Configuration, the
 * duplicate checks in AddMainframe and in the Mainframes setter, matching recorders to module
 * options, and reading a zip-packed file. Tests whose code can show a message run inside Ui.Run
 * with an Answers instance, because those messages are modal windows; the XML test and the
 * matching test need no UI thread.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace ConfigurationManager.Tests
{
	// The rules the jobs rest on: reading and writing the configuration, the duplicate checks and the module match.
	[Collection("ConfigurationManager")]
	public class RulesTests
	{
		readonly ConfigurationManagerFixture m_Fixture;

		public RulesTests(ConfigurationManagerFixture fixture)
		{
			m_Fixture = fixture;
		}

		[Fact]
		public void XmlRoundTripKeepsRecordersAndInterfaceModel()
		{
			// Loads a fresh copy of the Sample written by the fixture.
			Configuration loaded = Configuration.Load(m_Fixture.Write("round.pofflineconfig"));
			string saved = Path.Combine(m_Fixture.Folder, "saved.pofflineconfig");
			loaded.Save(saved);
			Configuration reloaded = Configuration.Load(saved);

			foreach (Configuration configuration in new[] { loaded, reloaded })
			{
				// A mainframe without recorders keeps none, the next keeps its own.
				Assert.Equal(new[] { 0, 1 }, configuration.Mainframes.Select(m => m.RecorderCount));
				Assert.Equal("R100", configuration.Mainframes[1].Recorders[0].SerialNumber);
				// Portable keeps its Revision 2 and ExtendedNetwork -1 through the save.
				Assert.Equal(new[] { 2, -1 }, new[] { configuration.Mainframes[0].Revision, configuration.Mainframes[0].ExtendedNetwork });
				// Tower has no Revision element and a serial without IFE, so it loads as 0.
				Assert.Equal(0, configuration.Mainframes[1].Revision);
			}

			// An old file without a revision takes it from an IFE serial number.
			var document = new XmlDocument();
			document.LoadXml("<Mainframe><MainframeType>3</MainframeType><NetworkName>Old</NetworkName><SerialNumber>IFE0042</SerialNumber></Mainframe>");
			Assert.Equal(2, new Mainframe(document.DocumentElement).Revision);
		}

		[Fact]
		public void DuplicateNameOrSerialIsRefusedWithItsMessage()
		{
			Ui.Run(() =>
			{
				using (var answers = new Answers(DialogResult.OK, DialogResult.OK, DialogResult.OK))
				{
					Configuration configuration = Configuration.Load(m_Fixture.Write("duplicates.pofflineconfig"));
					// "tower" clashes with Tower and "sn1001" with SN1001, so both checks ignore
					// case.
					Assert.False(configuration.AddMainframe(new Mainframe { NetworkName = "tower", SerialNumber = "SN9" }));
					Assert.False(configuration.AddMainframe(new Mainframe { NetworkName = "Other", SerialNumber = "sn1001" }));
					Assert.True(configuration.AddMainframe(new Mainframe { NetworkName = "Other", SerialNumber = "SN9" }));

					// The setter keeps only the first of two mainframes that share serial "1" and
					// reports the second one.
					configuration.Mainframes = new[] { new Mainframe { NetworkName = "A", SerialNumber = "1" }, new Mainframe { NetworkName = "B", SerialNumber = "1" } };
					Assert.Equal(new[] { "A" }, configuration.Mainframes.Select(m => m.NetworkName));

					// The message repeats the name as given, here the lower-case one.
					Assert.Contains("named tower already exists", answers.Texts[0]);
					Assert.Contains("Mainframe Tower already has the serial number sn1001", answers.Texts[1]);
					Assert.Contains("Mainframe A already has the serial number 1", answers.Texts[2]);
				}
			});
		}

		/// <summary>
		/// Builds a recorder from XML with the given memory length and type, matching
		/// REC-16CH-ANALOG in every other field.
		/// </summary>
		static Recorder RecorderWith(int memory, int type = 1)
		{
			var document = new XmlDocument();
			document.LoadXml(string.Format("<Recorder><RecorderType>{0}</RecorderType><ChannelCount>16</ChannelCount><AmplifierType>1</AmplifierType><MaxSampleRate>100000</MaxSampleRate><NumSlots>1</NumSlots><MemoryLength>{1}</MemoryLength></Recorder>", type, memory));
			return new Recorder(document.DocumentElement);
		}

		[Fact]
		public void BestMatchModuleOptionsMarkLegacyAndNewBoards()
		{
			ConfigurationOptions options = Program.m_ConfigOptions;
			RecorderOptions known = options.Recorders.Single(r => r.PartNumber == "REC-16CH-ANALOG");
			// An exact match returns the very options object in the list.
			Assert.Same(known, options.RecorderOptionsFromRecorder(RecorderWith(256)));

			// A larger memory length than the known one gives a New board option with that length
			// and " (new)" after the part number.
			RecorderOptions newer = options.RecorderOptionsFromRecorder(RecorderWith(1024));
			Assert.Equal(new object[] { BOARD_VERSION.New, 1024, "REC-16CH-ANALOG (new)" }, new object[] { newer.Version, newer.MemoryLength, newer.ToString() });
			Assert.Equal(BOARD_VERSION.Legacy, options.RecorderOptionsFromRecorder(RecorderWith(128)).Version);
			// The new option is added to the shared options list, so later tests see it too.
			Assert.Contains(newer, options.Recorders);

			// A type that no option has gives null.
			Assert.Null(options.RecorderOptionsFromRecorder(RecorderWith(256, 99)));
		}

		[Fact]
		public void PackedConfigurationIsReadFromItsHardwareConfigurationStream()
		{
			string packed = Path.Combine(m_Fixture.Folder, "packed.pofflineconfig");
			// The configuration is read from this path inside the archive.
			using (ZipArchive archive = ZipFile.Open(packed, ZipArchiveMode.Create))
			using (var writer = new StreamWriter(archive.CreateEntry("System/HardwareConfiguration/HardwareConfiguration.xml").Open()))
				writer.Write(ConfigurationManagerFixture.Sample);
			Assert.Equal(new[] { "Portable", "Tower" }, Configuration.Load(packed).Mainframes.Select(m => m.NetworkName));

			string empty = Path.Combine(m_Fixture.Folder, "empty.pofflineconfig");
			using (ZipArchive archive = ZipFile.Open(empty, ZipArchiveMode.Create))
				archive.CreateEntry("System/Other.xml");
			Ui.Run(() =>
			{
				using (var answers = new Answers(DialogResult.OK))
				{
					// Loads no mainframes and shows a message, which is why this part runs on the
					// UI thread.
					Assert.Empty(Configuration.Load(empty).Mainframes);
					Assert.Contains("There is no configuration in the file " + empty, answers.Texts.Single());
				}
			});
		}
	}
}
