using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Perception.CommonApi.APIWrapper;
using Perception.CommonApi.APIWrapper.Interfaces;

namespace Perception.Example
{
	static partial class Commands
	{
		/// <summary>
		/// Scans through WSystem (003) and prints each device with its connectors, channels and signals; then measures the
		/// first device's signals for a moment and prints their values and times. The gateway configuration folder and the
		/// stand-in gateway's settings file come from SELDAVIK_DRIVER_CONFIGURATION_FOLDER and SELDAVIK_STREAMING_SETTINGS.
		/// </summary>
		static int devices(string[] args)
		{
			using (WSystem system = new WSystem())
			{
				List<IDevice> devices = system.Scan();
				Console.WriteLine("{0} device(s)", devices.Count);
				List<ISignal> signals = new List<ISignal>();
				foreach (IDevice device in devices)
				{
					Console.WriteLine("{0} \"{1}\" at {2}:{3}, serial {4}", device.ModuleType, device.Name, device.IpAddress, device.Port, device.SerialNumber);
					device.Connect();
					for (int c = 0; c < device.Connectors.Count; c++)
					{
						IChannels channels = device.Connectors[c].Channels;
						Console.WriteLine("  connector {0}: {1} channel(s)", c, channels.Count);
						for (int n = 0; n < channels.Count; n++)
						{
							ISignal signal = channels[n].Signals[0];
							Console.WriteLine("    {0}: {1} Hz, unit {2}", channels[n].Name, signal.Samplerate, signal.YUnit);
							if (device == devices[0])
							{
								signals.Add(signal);
							}
						}
					}
					if (device != devices[0])
					{
						device.Disconnect();
					}
				}
				if (devices.Count == 0)
				{
					return 1;
				}

				Console.WriteLine("measuring \"{0}\"", devices[0].Name);
				signals.ForEach(signal => signal.AddToMeasurement());
				system.PrepareDaq();
				system.StartDaq();
				Console.WriteLine("start time {0:F3} s since 2000-01-01 UTC", system.StartTime);
				for (int round = 0; round < 3; round++)
				{
					Thread.Sleep(250);
					system.PrepareData();
					foreach (ISignal signal in signals)
					{
						IMeasurementValues values = signal.GetValues();
						Console.WriteLine("  {0}: {1} value(s) from {2:F3} s to {3:F3} s: {4} ...", signal, values.Count, values.StartTime, values.EndTime,
							string.Join(" ", values.Values.Take(3).Select(value => value.ToString("F3"))));
					}
				}
				system.StopDaq();
				devices[0].Disconnect();
			}
			return 0;
		}
	}
}
