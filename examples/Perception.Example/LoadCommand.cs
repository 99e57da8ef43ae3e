/*
 * Command that picks the loader with the highest score for a file and loads the recording. It
 * prints the title, the comment and the UTC start, then, for each channel of each recorder, the
 * first sweep's axis, the channel's first scaling and its first five values scaled by it. With a
 * second argument it waits that many seconds, so the DataChanged handlers added for each channel
 * can print changes. It then disposes the recording if the recording is disposable.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Perception.Recording.Loader.Base;
using Perception.Recording.Loader.sdf;
using Perception.Recording.Loader.XML;
using RecordingInterface;

namespace Perception.Example
{
	static partial class Commands
	{
		/// <summary>load &lt;file&gt; [seconds]: opens a recording through the loader with the highest score and prints it;
		/// with seconds, keeps it open that long and prints each change notification.</summary>
		static int load(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: load <file> [seconds to watch]");
				return 2;
			}
			string file = Path.GetFullPath(args[0]);
			IRecordingLoader[] loaders = { new sdfRecordingLoader(), new XMLRecordingLoader() };
			IRecordingLoader best = null;
			// Because the count starts at 0 and the comparison is a strict >, a score of 0 never
			// wins and a tie keeps the earlier loader.
			int bestScore = 0;
			foreach (IRecordingLoader loader in loaders)
			{
				int score = loader.CanLoadRecording(file);
				Console.WriteLine("{0} ({1}): score {2}", loader.Description, loader.Extension, score);
				if (score > bestScore)
				{
					best = loader;
					bestScore = score;
				}
			}
			if (best == null)
			{
				Console.WriteLine("no loader takes {0}", file);
				return 1;
			}
			IRecording recording;
			try
			{
				recording = best.LoadRecording(file);
			}
			catch (Exception ex)
			{
				Console.WriteLine("loading failed: {0}: {1}", ex.GetType().Name, ex.Message);
				return 1;
			}
			Console.WriteLine("title: {0}", recording.Title);
			Console.WriteLine("comment: {0}", recording.Comment);
			recording.GetUTCTime(out int year, out int day, out double timeOfDay);
			// The day of the year counts from 1, so AddDays(day - 1); for example, day 32 with
			// 3600 s adds 31 days and one hour to January 1st.
			Console.WriteLine("UTC: {0}", double.IsNaN(timeOfDay) ? "none" :
				new DateTime(year, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddDays(day - 1).AddSeconds(timeOfDay).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
			foreach (DataGroup group in ((DataRecording)recording).Groups)
				foreach (DataRecorder recorder in group.Recorders)
					foreach (DataChannel channel in recorder.Channels)
					{
						DataSweep sweep = recorder.Sweeps[1];
						DataVNorm vnorm = channel.VNorms.FirstOrDefault();
						channel.Waveform(sweep, 1, 5, out object data);
						// A result that is not an array prints as no values.
						Array raw = data as Array ?? new object[0];
						Console.WriteLine(FormattableString.Invariant($"{group.Name}/{recorder.Name}: {channel.Name} [{channel.YUnits}] sweep {sweep.Source} x0={sweep.X0} step={sweep.XStep} count={sweep.SampleCount}; y = raw * {vnorm?.YStep} + {vnorm?.Y0}"));
						Console.WriteLine("  first values: {0}", string.Join(" ", raw.Cast<object>().Select(v => vnorm == null ? v : vnorm.Scale(Convert.ToDouble(v)))
							.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))));
						channel.DataChanged += (s, e) => Console.WriteLine(FormattableString.Invariant($"changed: {channel.Name}, samples now {recorder.Sweeps[1].SampleCount}"));
					}
			if (args.Length > 1)
				Thread.Sleep(TimeSpan.FromSeconds(double.Parse(args[1], CultureInfo.InvariantCulture)));
			(recording as IDisposable)?.Dispose();
			return 0;
		}
	}
}
