/*
 * Writes the files the reader tests load into a unique temp folder. It builds sdf files with a
 * 328-byte header and 16-bit samples, XML log files from Line elements, and binary files with IDs
 * 5012 and 5057. The binary writers build the file in memory with a placeholder for the data
 * offset and patch it once the headers are written. They share the string writer Str and the
 * per-channel extended header writer.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Recording.Tests
{
	// Writes the recording files the tests load, in the layouts the readers expect (see make_files.py for the same files).
	static class TestFiles
	{
		public static string Folder()
		{
			// A GUID in "N" format gives 32 hex digits, so parallel tests never share a folder.
			string folder = Path.Combine(Path.GetTempPath(), "rec-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		// 328-byte header (fixed fields, then 256 bytes of text lines), then 16-bit samples.
		public static void Sdf(string path, string name, string unit, double gain, double offset, params ushort[] samples)
		{
			// The default time stamp uses dashes; SdfAt takes other time stamp forms.
			SdfAt(path, "2024-03-05 10:20:30", name, unit, gain, offset, samples);
		}

		// The text lines in the machine's default encoding, as the reader decodes them.
		public static void SdfAt(string path, string time, string name, string unit, double gain, double offset, params ushort[] samples)
		{
			// The fixed fields add up to 8 + 8 + 8 + 8 + 4 + 4 + 8 + 8 + 8 + 4 + 4 = 72 bytes, and
			// with the 256 text bytes that makes 328.
			var w = new BinaryWriter(File.Create(path));
			w.Write(new byte[] { (byte)'1', 16, 0, 0, 1, 1, 1, 0 });
			w.Write(new byte[8]);
			// The offset is written before the gain; the loader scales samples as raw * gain +
			// offset.
			w.Write(offset);
			w.Write(gain);
			w.Write((uint)samples.Length);
			w.Write(new byte[4]);
			// The sample interval in seconds, which the loader reports as the sweep's XStep.
			w.Write(0.001);
			w.Write(0.0);
			w.Write(0.0);
			w.Write(0u);
			w.Write(0u);
			// The second line is the time stamp, the Project line becomes the recording comment,
			// the Channel line gives the name and the last line the units.
			string text = "generated\n" + time + "\nProject\tTest rig\nID\t1\nChannel\t" + name + "\nRange\t10 V\nTime\tAmplitude\ns\t" + unit + "\n";
			// The text sits in a zero-padded 256-byte block; GetBytes throws if the encoded text
			// doesn't fit.
			byte[] bytes = new byte[256];
			Encoding.Default.GetBytes(text, 0, text.Length, bytes, 0);
			w.Write(bytes);
			// BinaryWriter writes each sample as two little-endian bytes.
			foreach (ushort s in samples)
				w.Write(s);
			w.Close();
		}

		public static string XmlLine(int second, string temp, string press)
		{
			// The time is 10:00:ss UTC; a null value drops both the value and its units element,
			// which the loader turns into NaN.
			return "<Line><Date_and_Time>2024-03-05T10:00:" + second.ToString("00") + "Z</Date_and_Time>"
				+ (temp == null ? "" : "<Temp>" + temp + "</Temp><Temp_Units>degC</Temp_Units>")
				+ (press == null ? "" : "<Press>" + press + "</Press><Press_Units>bar</Press_Units>") + "</Line>\n";
		}

		public static void XmlLog(string path, params string[] lines)
		{
			File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<LogFile>\n" + string.Concat(lines) + "</LogFile>\n");
		}

		static void Str(BinaryWriter w, string s)
		{
			// A 16-bit length, then the ASCII bytes; for ASCII text the character count equals the
			// byte count.
			w.Write((short)s.Length);
			w.Write(Encoding.ASCII.GetBytes(s));
		}

		static void ExtendedHeaderAndTail(BinaryWriter w, double dtMs, byte exportFormat)
		{
			byte[] ext = new byte[148];
			// The sample interval in milliseconds sits at offset 8 of the 148-byte block: 10 ms
			// becomes a step of 0.01 and 500 ms a step of 0.5.
			BitConverter.GetBytes(dtMs).CopyTo(ext, 8);
			// The format byte selects the stored type: 0 for doubles, 1 for floats and 2 for int16
			// with a min and max, as Binary5012 uses it.
			ext[140] = exportFormat;
			w.Write(148);
			w.Write(ext);
			w.Write(new byte[3]);
			w.Write((short)0);
			Str(w, "");
			w.Write(68);
			w.Write((short)1);
			w.Write(Encoding.ASCII.GetBytes("sensor".PadRight(50) + "TID".PadRight(16)));
		}

		public const string TimeChannel = "Time channel 1 - default sample rate";

		// File ID 5012: a time channel, then double, float and int16 channels of 4 values, 10 ms apart.
		public static void Binary5012(string path)
		{
			// Each channel's last item is its format byte.
			var channels = new[] { (TimeChannel, "s", (byte)0), ("Force", "N", (byte)0), ("Speed", "m/s", (byte)1), ("Strain", "um/m", (byte)2) };
			var header = new MemoryStream();
			var w = new BinaryWriter(header);
			// The ID is a 16-bit value here, followed by an int32 placeholder for the data offset
			// that is patched at position 2.
			w.Write((short)5012);
			w.Write(0);
			Str(w, "binary sample");
			for (int i = 0; i < 32; i++)
				Str(w, "");
			w.Write((short)channels.Length);
			w.Write(4);
			foreach (var c in channels)
				w.Write(0);
			w.Write(1);
			foreach (var (name, unit, format) in channels)
			{
				w.Write((short)1);
				w.Write(4);
				Str(w, name);
				Str(w, unit);
				Str(w, "");
				w.Write((short)0);
				w.Write((short)8);
				w.Write(45356.5);
				ExtendedHeaderAndTail(w, 10.0, format);
			}
			int dataOffset = (int)header.Length;
			// The values are stored one channel after another: time and Force as doubles, then
			// Speed as floats.
			foreach (double v in new[] { 100.0, 100.01, 100.02, 100.03, 1.5, 2.5, 3.5, 4.5 })
				w.Write(v);
			foreach (float v in new[] { 0.25f, 0.5f, 0.75f, 1.0f })
				w.Write(v);
			// The int16 channel stores its min and max as doubles before its raw samples.
			w.Write(-10.0);
			w.Write(10.0);
			foreach (short v in new short[] { 0, 32767, 16384, 8192 })
				w.Write(v);
			header.Position = 2;
			w.Write(dataOffset);
			File.WriteAllBytes(path, header.ToArray());
		}

		// File ID 5057 (online): a time channel and a data channel, values in blocks of (count, doubles) per channel.
		public static void Binary5057(string path, params double[][] blocks)
		{
			var file = new MemoryStream();
			var w = new BinaryWriter(file);
			// The ID is an int32 here, and the third int32 at position 8 holds the data offset.
			w.Write(5057);
			w.Write(2);
			w.Write(0);
			Str(w, "online sample");
			for (int i = 0; i < 32; i++)
				Str(w, "");
			foreach (var (name, unit) in new[] { (TimeChannel, "s"), ("Pressure", "bar") })
			{
				w.Write((short)1);
				Str(w, name);
				Str(w, unit);
				Str(w, "");
				w.Write(45356.5);
				ExtendedHeaderAndTail(w, 500.0, 0);
			}
			w.Write((short)0);
			int dataOffset = (int)file.Length;
			// Each block is an int32 count, then that many doubles; the caller passes blocks
			// alternating time, pressure.
			foreach (double[] block in blocks)
			{
				w.Write(block.Length);
				foreach (double v in block)
					w.Write(v);
			}
			file.Position = 8;
			w.Write(dataOffset);
			File.WriteAllBytes(path, file.ToArray());
		}
	}
}
