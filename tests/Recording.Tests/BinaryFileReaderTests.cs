/*
 * Tests for the binary measurement reader. Each test writes a file with TestFiles into a fresh
 * temp folder and checks it with IsCatmanBinaryFile. It then connects the reader and compares the
 * file ID, the comment and the flattened channel headers. Finally it reads values through
 * ReadWaveFormData, which takes a 1-based first value and a count. The last test covers int16
 * scaling, truncated online blocks, out-of-range starts, foreign files and missing files.
 */
using System;
using System.IO;
using System.Linq;
using NorroRix;
using Xunit;

namespace Recording.Tests
{
	// Reads binary measurement files as the host does: check, connect, channel headers, values.
	public class BinaryFileReaderTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own folder, and
		/// Dispose deletes it recursively.
		/// </summary>
		readonly string m_Folder = TestFiles.Folder();

		public void Dispose()
		{
			Directory.Delete(m_Folder, true);
		}

		string PathOf(string name) => Path.Combine(m_Folder, name);

		/// <summary>
		/// Flattens one header into an invariant-culture string so a whole channel list compares in
		/// one assert, with steps such as 0.01 written the same under any culture.
		/// </summary>
		static string Header(cChannelHeaderInfo c) =>
			FormattableString.Invariant($"{c.HeaderData.ChannelName} [{c.HeaderData.Unit}] {c.HeaderData.ChannelLength} {c.IsTimeChannel} {c.PerceptionHeader.TimeChannelID} {c.PerceptionHeader.dX0} {c.PerceptionHeader.dXStep}");

		/// <summary>
		/// The first value is 1-based and a count of 0 reads to the end; a nonzero return code
		/// fails the test before the values are used.
		/// </summary>
		static double[] Read(cCatmanBinaryFileReader reader, int channel, int first = 1, int count = 0)
		{
			Assert.Equal(0, reader.ReadWaveFormData(out cWaveFormData data, channel, first, count));
			return data.Values;
		}

		[Fact]
		public void File5012HeadersTimeChannelLinkAndValues()
		{
			TestFiles.Binary5012(PathOf("b.bin"));
			var reader = new cCatmanBinaryFileReader();

			Assert.True(reader.IsCatmanBinaryFile(PathOf("b.bin")));
			reader.ConnectCatmanBinaryFile(PathOf("b.bin"));

			Assert.Equal((5012, "binary sample"), (reader.FileID, reader.GlobalHeaderInfo.DataFileComment));
			// Data channels point at time channel 0 and take its first value, 100, as dX0; the 10
			// ms interval in the headers shows up as a step of 0.01.
			Assert.Equal(new[]
			{
				TestFiles.TimeChannel + " [s] 4 True 0 0 0.01",
				"Force [N] 4 False 0 100 0.01",
				"Speed [m/s] 4 False 0 100 0.01",
				"Strain [um/m] 4 False 0 100 0.01",
			}, reader.ChannelHeaderInfos.Select(Header));
			Assert.Equal(new[] { 100.0, 100.01, 100.02, 100.03 }, Read(reader, 0));
			Assert.Equal(new[] { 1.5, 2.5, 3.5, 4.5 }, Read(reader, 1));
			// Starting at value 2 with count 0 returns the last three of the four values.
			Assert.Equal(new[] { 2.5, 3.5, 4.5 }, Read(reader, 1, 2));
			Assert.Equal(new[] { 0.25, 0.5, 0.75, 1.0 }, Read(reader, 2));
			// Raw 0 maps to min -10 and raw 32767 to max 10; the other two raw values are checked
			// exactly below.
			Assert.Equal(new[] { -10.0, 10.0 }, Read(reader, 3).Take(2));
		}

		[Fact]
		public void OnlineFile5057HeadersTimeChannelLinkAndValues()
		{
			// The blocks alternate between the channels: time {7, 7.5}, pressure {1.25, 1.5}, time
			// {8}, pressure {1.75}, and the reader joins each channel's blocks.
			TestFiles.Binary5057(PathOf("o.bin"), new[] { 7.0, 7.5 }, new[] { 1.25, 1.5 }, new[] { 8.0 }, new[] { 1.75 });
			var reader = new cCatmanBinaryFileReader();

			Assert.True(reader.IsCatmanBinaryFile(PathOf("o.bin")));
			reader.ConnectCatmanBinaryFile(PathOf("o.bin"));

			Assert.Equal((5057, "online sample"), (reader.FileID, reader.GlobalHeaderInfo.DataFileComment));
			// The online headers give a channel length of 0, a dX0 of 7 from the first time value
			// and a step of 0.5 from 500 ms.
			Assert.Equal(new[] { TestFiles.TimeChannel + " [s] 0 True 0 0 0.5", "Pressure [bar] 0 False 0 7 0.5" }, reader.ChannelHeaderInfos.Select(Header));
			Assert.Equal(new[] { 7.0, 7.5, 8.0 }, Read(reader, 0));
			Assert.Equal(new[] { 1.25, 1.5, 1.75 }, Read(reader, 1));
		}

		[Fact]
		public void Int16AndOnlineFormatRules()
		{
			TestFiles.Binary5012(PathOf("b.bin"));
			// the last block announces more values than the file holds
			TestFiles.Binary5057(PathOf("o.bin"), new[] { 7.0, 7.5 }, new[] { 1.25, 1.5 }, new[] { 8.0 }, new[] { 1.75, 2.0, 2.25 });
			// Cutting 16 bytes removes two of the three doubles the last pressure block announces.
			using (var f = File.OpenWrite(PathOf("o.bin")))
				f.SetLength(f.Length - 16);
			File.WriteAllBytes(PathOf("other.bin"), new byte[] { 1, 2, 3, 4, 5, 6 });
			var reader = new cCatmanBinaryFileReader();

			// int16: min and max precede the samples; y = raw * (max - min) / 32767 + min
			reader.ConnectCatmanBinaryFile(PathOf("b.bin"));
			// Starting at value 2 and asking for 5 returns only the 3 that remain: 32767 gives 10,
			// 16384 gives about 0.0003 and 8192 gives about -4.9998.
			Assert.Equal(new[] { 10.0, 16384 * 20.0 / 32767 - 10, 8192 * 20.0 / 32767 - 10 }, Read(reader, 3, 2, 5));
			reader.ReadWaveFormData(out cWaveFormData int16, 3, 3, 1);
			// The min and max come from the channel's stored range, not from the single value
			// read.
			Assert.Equal((-10.0, 10.0), (int16.MinValue, int16.MaxValue));
			// MinValue is assigned, so it stays -5, while the unassigned MaxValue is expected to
			// come out as 3, the largest of the values.
			var set = new cWaveFormData(2) { Values = { [0] = 1, [1] = 3 }, MinValue = -5 };
			Assert.Equal((-5.0, 3.0), (set.MinValue, set.MaxValue));
			// A start of 5 lies past the channel's 4 values and throws instead of returning an
			// empty array.
			Assert.Throws<ReadBinaryFileException>(() => reader.ReadWaveFormData(out cWaveFormData none, 3, 5, 1));

			// online: an incomplete block ends the data; a part read is cut at the values there are
			reader.ConnectCatmanBinaryFile(PathOf("o.bin"));
			// The partial last block is dropped entirely, so pressure ends after its first block.
			Assert.Equal(new[] { 1.25, 1.5 }, Read(reader, 1));
			// From the second time value, a request for 5 is cut to the 2 values left: 7.5 and 8.
			Assert.Equal(new[] { 7.5, 8.0 }, Read(reader, 0, 2, 5));

			// An unknown file gives false here instead of throwing, while connecting to a missing
			// file throws.
			Assert.False(reader.IsCatmanBinaryFile(PathOf("other.bin")));
			Assert.Throws<ReadBinaryFileException>(() => reader.ConnectCatmanBinaryFile(PathOf("missing.bin")));
		}
	}
}
