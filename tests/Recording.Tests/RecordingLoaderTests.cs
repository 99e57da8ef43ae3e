/*
 * Tests for the sdf and XML recording loaders, driven the way a host drives them. Each test writes
 * files with TestFiles into a per-test temp folder and loads them. It then walks recording, group,
 * recorder, channel and sweep, and reads values through Waveform scaled by the channel's first
 * VNorm. Further tests check which loader scores highest for a file, that appending an XML line
 * raises DataChanged on every channel, and how ReadDataAgain flags changed, added and removed
 * lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Perception.Recording.Loader.Base;
using Perception.Recording.Loader.sdf;
using Perception.Recording.Loader.XML;
using RecordingInterface;
using Xunit;

namespace Recording.Tests
{
	// Loads recordings as the host does: asks the loaders, loads, reads groups, recorders, channels, sweeps and waveforms.
	public class RecordingLoaderTests : IDisposable
	{
		/// <summary>
		/// A new folder for each test instance; Dispose removes it with everything in it.
		/// </summary>
		readonly string m_Folder = TestFiles.Folder();

		public void Dispose()
		{
			Directory.Delete(m_Folder, true);
		}

		string PathOf(string name) => Path.Combine(m_Folder, name);

		/// <summary>
		/// Reads from the recorder's sweep at index 1 and scales each raw element; a count above
		/// the sample count is cut to the samples there are, as the 10-for-4 reads show.
		/// </summary>
		static double[] Values(DataChannel channel, int count)
		{
			DataSweep sweep = channel.Recorder.Sweeps[1];
			channel.Waveform(sweep, 1, count, out object data);
			return ((Array)data).Cast<object>().Select(v => channel.VNorms[0].Scale(Convert.ToDouble(v))).ToArray();
		}

		/// <summary>
		/// Three lines at seconds 0, 2 and 5, and the middle line has no Press element.
		/// </summary>
		string WriteLog()
		{
			string file = PathOf("log.xml");
			TestFiles.XmlLog(file, TestFiles.XmlLine(0, "21.5", "1.01"), TestFiles.XmlLine(2, "22", null), TestFiles.XmlLine(5, "22.5", "1.03"));
			return file;
		}

		[Fact]
		public void SdfFolderLoadsOneRecorderPerFileScaledByHeaderGainAndOffset()
		{
			string folder = PathOf("rig");
			Directory.CreateDirectory(folder);
			// Values are raw * gain + offset: 0, 2, 4, 6 at 0.5 and -1 give -1, 0, 1, 2, and 100
			// at 0.25 gives 25.
			TestFiles.Sdf(Path.Combine(folder, "a.sdf"), "Force", "kN", 0.5, -1.0, 0, 2, 4, 6);
			TestFiles.Sdf(Path.Combine(folder, "b.sdf"), "Strain", "um/m", 0.25, 0.0, 100, 104, 108, 112);

			// Loading one file picks up both sdf files in its folder; the title is the folder name
			// and the comment comes from the Project text line.
			IRecording recording = new sdfRecordingLoader().LoadRecording(Path.Combine(folder, "a.sdf"));

			Assert.Equal("rig", recording.Title);
			Assert.Equal("Test rig", recording.Comment);
			recording.GetUTCTime(out int year, out int day, out double timeOfDay);
			// The file's time stamp is local time, so the expected value is converted to UTC and
			// compared as year, day of year and seconds of day.
			DateTime utc = TimeZoneInfo.ConvertTimeToUtc(new DateTime(2024, 3, 5, 10, 20, 30));
			Assert.Equal((utc.Year, utc.DayOfYear, utc.TimeOfDay.TotalSeconds), (year, day, timeOfDay));
			DataGroup group = Assert.Single(((DataRecording)recording).Groups);
			Assert.Equal("sdf_Data", group.Name);
			// The recorder order isn't fixed by the test, so the single channels are sorted by
			// name.
			var channels = group.Recorders.Select(r => Assert.Single(r.Channels)).OrderBy(c => c.Name).ToList();
			Assert.Equal(new[] { "Force kN", "Strain um/m" }, channels.Select(c => c.Name + " " + c.YUnits));
			DataSweep sweep = channels[0].Recorder.Sweeps[1];
			// The step of 0.001 is the double the writer places after the sample count.
			Assert.Equal((DataSourceSelect.SWEEPRECORDED, 0.0, 0.001, 4), (sweep.Source, sweep.X0, sweep.XStep, sweep.SampleCount));
			Assert.Equal(new[] { -1.0, 0, 1, 2 }, Values(channels[0], 10));
			Assert.Equal(new[] { 25.0, 26, 27, 28 }, Values(channels[1], 4));

			// A time stamp with the afternoon marker (as the default encoding shows it) is afternoon.
			TestFiles.SdfAt(PathOf("pm.sdf"), "2024/03/05 \u00BF\u00C0\u00C8\u00C4 3:20:30", "Force", "kN", 1, 0, 1);
			new sdfRecordingLoader().LoadRecording(PathOf("pm.sdf")).GetUTCTime(out year, out day, out timeOfDay);
			// The same clock time of 3:20:30 with the afternoon marker is expected as 15:20:30.
			utc = TimeZoneInfo.ConvertTimeToUtc(new DateTime(2024, 3, 5, 15, 20, 30));
			Assert.Equal((utc.Year, utc.DayOfYear, utc.TimeOfDay.TotalSeconds), (year, day, timeOfDay));
		}

		[Fact]
		public void SdfFileShorterThanItsHeaderFailsWhileLoading()
		{
			// Forty zero bytes is less than the 328-byte header, and the failure surfaces from
			// LoadRecording as an end-of-stream error.
			File.WriteAllBytes(PathOf("short.sdf"), new byte[40]);

			Assert.Throws<EndOfStreamException>(() => new sdfRecordingLoader().LoadRecording(PathOf("short.sdf")));
		}

		[Fact]
		public void XmlLogFileLoadsChannelsInOrderWithSecondsAndNaNForMissingValues()
		{
			IRecording recording = new XMLRecordingLoader().LoadRecording(WriteLog());

			Assert.Equal("log", recording.Title);
			recording.GetUTCTime(out int year, out int day, out double timeOfDay);
			// The first line is 10:00:00 Z on 5 March 2024: day 31 + 29 + 5 = 65 and 10 * 3600 =
			// 36000 s, taken as UTC because of the Z.
			Assert.Equal((2024, 65, 36000.0), (year, day, timeOfDay));
			DataRecorder recorder = Assert.Single(Assert.Single(((DataRecording)recording).Groups).Recorders);
			// The channels come in first-seen order with the time channel first, and the units
			// come from the *_Units elements.
			Assert.Equal(new[] { "Date_and_Time s", "Temp degC", "Press bar" }, recorder.Channels.Select(c => c.Name + " " + c.YUnits));
			Assert.Equal((DataSourceSelect.dssCurvePoints, 3), (recorder.Sweeps[1].Source, recorder.Sweeps[1].SampleCount));
			// Channels is indexed from 1 here; the time channel gives seconds since the first
			// line: 0, 2, 5.
			Assert.Equal(new[] { 0.0, 2, 5 }, Values(recorder.Channels[1], 3));
			Assert.Equal(new[] { 21.5, 22, 22.5 }, Values(recorder.Channels[2], 3));
			// The line without Press yields NaN at its position rather than a shorter array.
			Assert.Equal(new[] { 1.01, double.NaN, 1.03 }, Values(recorder.Channels[3], 3));
			((IDisposable)recording).Dispose();
		}

		[Fact]
		public void HostTakesTheLoaderWithTheHighestScore()
		{
			TestFiles.Sdf(PathOf("a.sdf"), "Force", "kN", 1, 0, 1);
			WriteLog();
			File.WriteAllText(PathOf("plain.xml"), "<?xml version=\"1.0\"?>\n<Other><Line><A>1</A></Line></Other>\n");
			// This file has the right root but no lines, and is still expected to get no loader.
			File.WriteAllText(PathOf("third.xml"), "<?xml version=\"1.0\"?>\n<!-- logger -->\n<LogFile>\n</LogFile>\n");
			// An upper-case extension is still accepted, while the same content named .txt and a
			// file that doesn't exist are not.
			File.Copy(PathOf("log.xml"), PathOf("LOG2.XML"));
			File.Copy(PathOf("log.xml"), PathOf("log.txt"));
			IRecordingLoader[] loaders = { new sdfRecordingLoader(), new XMLRecordingLoader() };

			string Choice(string name)
			{
				// The highest score wins, a top score of 0 means no loader, and on a tie
				// Array.IndexOf picks the first loader in the array.
				int[] scores = loaders.Select(l => l.CanLoadRecording(PathOf(name))).ToArray();
				return scores.Max() == 0 ? "none" : loaders[Array.IndexOf(scores, scores.Max())].Extension;
			}

			Assert.Equal(new[] { "sdf", "XML", "XML", "none", "none", "none", "none" },
				new[] { "a.sdf", "log.xml", "LOG2.XML", "plain.xml", "third.xml", "log.txt", "log" }.Select(Choice));
			Assert.Equal(50, loaders[1].CanLoadRecording(PathOf("log.xml")));
		}

		[Fact]
		public void AppendingALineNotifiesEachChannelAndGrowsTheSampleCount()
		{
			string file = WriteLog();
			var recording = (XMLRecording)new XMLRecordingLoader().LoadRecording(file);
			DataRecorder recorder = recording.Groups[0].Recorders[0];
			var notified = new List<string>();
			// One signal per channel; the handler locks the list because it may run off the test
			// thread.
			var all = new CountdownEvent(3);
			foreach (DataChannel channel in recorder.Channels)
				channel.DataChanged += (s, e) => { lock (notified) notified.Add(((DataChannel)s).Name); all.Signal(); };

			// Rewriting the watched file with a fourth line at second 9 is what raises the
			// notifications.
			TestFiles.XmlLog(file, TestFiles.XmlLine(0, "21.5", "1.01"), TestFiles.XmlLine(2, "22", null), TestFiles.XmlLine(5, "22.5", "1.03"), TestFiles.XmlLine(9, "23", "1.04"));

			// The wait is bounded at 15 s so a missing notification fails the test instead of
			// hanging it.
			Assert.True(all.Wait(TimeSpan.FromSeconds(15)));
			recording.Dispose();
			Assert.Equal(new[] { "Date_and_Time", "Press", "Temp" }, notified.OrderBy(n => n));
			Assert.Equal(4, recorder.Sweeps[1].SampleCount);
			// The appended 1.04 arrives after the NaN, and the request for 10 is cut to the 4
			// samples.
			Assert.Equal(new[] { 1.01, double.NaN, 1.03, 1.04 }, Values(recorder.Channels[3], 10));
		}

		[Fact]
		public void RereadMarksChangedAddedAndRemovedLines()
		{
			string file = WriteLog();
			var recording = (XMLRecording)new XMLRecordingLoader().LoadRecording(file);
			// The recording is disposed at once; each reread below is done by an explicit
			// ReadDataAgain call.
			recording.Dispose();
			var recorder = (XMLRecorder)recording.Groups[0].Recorders[0];
			var channels = recorder.Channels.Cast<XMLChannel>().ToArray();
			// One "C" or "-" for changed and one "A" or "-" for added per channel, in the order
			// time, Temp, Press.
			string Flags() => string.Join(" ", channels.Select(c => (c.bDataChanged ? "C" : "-") + (c.bDataAdded ? "A" : "-")));

			// a value that changed in an existing line marks only its channel
			TestFiles.XmlLog(file, TestFiles.XmlLine(0, "21.5", "1.01"), TestFiles.XmlLine(2, "22.25", null), TestFiles.XmlLine(5, "22.5", "1.03"));
			Assert.True(recorder.Reader.ReadDataAgain(recorder));
			// Temp went from 22 to 22.25 in the second line, so only the Temp channel is marked
			// changed.
			Assert.Equal("-- C- --", Flags());

			// an added line marks every channel added, over the new x range
			TestFiles.XmlLog(file, TestFiles.XmlLine(0, "21.5", "1.01"), TestFiles.XmlLine(2, "22.25", null), TestFiles.XmlLine(5, "22.5", "1.03"), TestFiles.XmlLine(9, "23", "1.04"));
			Assert.True(recorder.Reader.ReadDataAgain(recorder));
			Assert.Equal("-A -A -A", Flags());
			// channels[2] is the Press channel; the sweep grows from 3 to 4 samples.
			Assert.Equal((3.0, 5.0, 4), (channels[2].dStartChangedTime, channels[2].dEndChangedTime, recorder.XmlSweep.SampleCount));

			// lines that went away mark every channel changed
			TestFiles.XmlLog(file, TestFiles.XmlLine(0, "21.5", "1.01"), TestFiles.XmlLine(2, "22.25", null));
			Assert.True(recorder.Reader.ReadDataAgain(recorder));
			Assert.Equal("CA CA CA", Flags());
			// After dropping the line at second 5, the sweep holds the 2 remaining lines.
			Assert.Equal(2, recorder.Sweeps[1].SampleCount);
		}
	}
}
