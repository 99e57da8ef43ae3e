/*
 * Command that checks whether a file is in the binary measurement format the reader understands,
 * then prints the file's header, each channel's header and time-axis settings, and all of that
 * channel's values. It exits with 2 when the file argument is missing, 1 when the file is not
 * recognized, and 0 otherwise.
 */
using System;
using System.Globalization;
using System.Linq;
using NorroRix;

namespace Perception.Example
{
	static partial class Commands
	{
		/// <summary>binary &lt;file&gt;: reads a binary measurement file: its channel headers and values.</summary>
		static int binary(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: binary <file>");
				return 2;
			}
			cCatmanBinaryFileReader reader = new cCatmanBinaryFileReader();
			bool isBinary = reader.IsCatmanBinaryFile(args[0]);
			Console.WriteLine("IsCatmanBinaryFile: {0}", isBinary);
			// The file is only connected after the format check passes.
			if (!isBinary)
				return 1;
			reader.ConnectCatmanBinaryFile(args[0]);
			Console.WriteLine("file ID {0}, comment: {1}, channels: {2}", reader.FileID, reader.GlobalHeaderInfo.DataFileComment, reader.ChannelHeaderInfos.Count);
			foreach (cChannelHeaderInfo info in reader.ChannelHeaderInfos)
			{
				cPerceptionHeader ph = info.PerceptionHeader;
				Console.WriteLine(FormattableString.Invariant($"channel {info.ChannelID}: {info.HeaderData.ChannelName} [{info.HeaderData.Unit}] length {info.HeaderData.ChannelLength}, time channel: {info.IsTimeChannel}, time channel ID {ph.TimeChannelID}, dX0={ph.dX0} dXStep={ph.dXStep}"));
				reader.ReadWaveFormData(out cWaveFormData data, info.ChannelID);
				// "R" with the invariant culture prints each value so it parses back exactly, with
				// '.' as the decimal sign.
				Console.WriteLine("  values: {0}", string.Join(" ", data.Values.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
			}
			return 0;
		}
	}
}
