/*
 * Runs scan, connect and measurement through WSystem, with a settings file driving the streaming
 * layer. The constructor writes gateway.txt, naming the addresses that answer and three signals,
 * and points the two environment variables at it and at the folder that holds Gateways.xml. Each
 * test writes Gateways.xml through Configure, so the scan sees only the gateways listed there. The
 * measurement test checks counts and time continuity across fetches, then stops and starts again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Perception.CommonApi.APIWrapper;
using Perception.CommonApi.APIWrapper.Interfaces;
using Xunit;

namespace CommonApi.Tests
{
	/// <summary>The jobs through WSystem, over the Common API stand-in, 010 and the native gateway stand-in.</summary>
	public class WSystemTests : IDisposable
	{
		readonly string m_Folder = Path.Combine(Path.GetTempPath(), "CommonApiTests-" + Guid.NewGuid().ToString("N"));

		public WSystemTests()
		{
			Directory.CreateDirectory(m_Folder);
			File.WriteAllLines(Path.Combine(m_Folder, "gateway.txt"), new[]
			{
				"address=127.0.0.1",
				"address=127.0.0.2",
				"signal=Engine.Speed;100;rpm",
				"signal=Engine Speed;100;rpm",
				"signal=Oil/Temperature;20;degC",
			});
			// These variables are process-wide and are set before any WSystem is built, so its
			// scan reads this folder.
			Environment.SetEnvironmentVariable("SELDAVIK_STREAMING_SETTINGS", Path.Combine(m_Folder, "gateway.txt"));
			Environment.SetEnvironmentVariable("SELDAVIK_DRIVER_CONFIGURATION_FOLDER", m_Folder);
		}

		public void Dispose()
		{
			Directory.Delete(m_Folder, true);
		}

		void Configure(params string[] gateways)
		{
			File.WriteAllText(Path.Combine(m_Folder, "Gateways.xml"), "<Configuration>" + string.Concat(gateways) + "</Configuration>");
		}

		static string Gateway(string name, string address)
		{
			// Every gateway uses the same ports; only the name and address vary.
			return string.Format("<Gateway Name=\"{0}\" Address=\"{1}\" StreamingPort=\"7411\" HttpPort=\"8080\" />", name, address);
		}

		[Fact]
		public void Scan_GivesEachGatewayThatAnswersWithItsSignals()
		{
			Configure(Gateway("Gateway A", "127.0.0.1"), Gateway("Gateway B", "127.0.0.2"), Gateway("Gateway C", "127.0.0.3"));
			StringWriter log = new StringWriter();
			TextWriter stderr = Console.Error;
			Console.SetError(log);
			List<IDevice> devices;
			using (WSystem system = new WSystem())
			{
				try
				{
					// Stderr is captured only during the scan, which is where the failure for
					// Gateway C is reported.
					devices = system.Scan();
				}
				finally
				{
					Console.SetError(stderr);
				}

				Assert.Equal(new[] { "Gateway A", "Gateway B" }, devices.Select(device => device.Name));
				Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, devices.Select(device => device.IpAddress));
				Assert.All(devices, device => Assert.Equal("PrivalixGW", device.ModuleType));
				Assert.Contains("Gateway C", log.ToString());

				IDevice gateway = devices[1];
				Assert.True(gateway.Connect());
				IChannels channels = gateway.Connectors[0].Channels;
				// Engine.Speed and Engine Speed both clean to Engine_Speed, so the second becomes
				// Engine_Speed_001; the slash in Oil/Temperature becomes an underscore.
				Assert.Equal(new[] { "Engine_Speed", "Engine_Speed_001", "Oil_Temperature" }, Enumerable.Range(0, channels.Count).Select(n => channels[n].Name));
				Assert.Equal(new[] { 100.0, 100.0, 20.0 }, Enumerable.Range(0, channels.Count).Select(n => channels[n].Signals[0].Samplerate));
				Assert.Equal(new[] { "rpm", "rpm", "degC" }, Enumerable.Range(0, channels.Count).Select(n => channels[n].Signals[0].YUnit));
				gateway.Disconnect();
			}
		}

		[Fact]
		public void Scan_WithNoGatewayConfiguredGivesNone()
		{
			Configure();
			using (WSystem system = new WSystem())
			{
				Assert.Empty(system.Scan());
			}
		}

		[Fact]
		public void Measure_DeliversValuesAtTheSignalRateUntilStopped_AndStartsAgain()
		{
			Configure(Gateway("Gateway A", "127.0.0.1"));
			using (WSystem system = new WSystem())
			{
				IDevice gateway = system.Scan().Single();
				Assert.True(gateway.Connect());
				IChannels channels = gateway.Connectors[0].Channels;
				ISignal fast = channels[0].Signals[0];
				ISignal slow = channels[2].Signals[0];

				// Two measurements on one connection check that stopping leaves the signals ready
				// to be added and started again.
				for (int measurement = 0; measurement < 2; measurement++)
				{
					fast.AddToMeasurement();
					slow.AddToMeasurement();
					system.PrepareDaq();
					system.StartDaq();
					// StartTime counts seconds from the epoch the test builds and must fall within
					// the last minute.
					Assert.InRange(system.StartTime, (DateTime.UtcNow.AddMinutes(-1) - new DateTime(2000, 1, 1)).TotalSeconds, (DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds);
					// The first fetch starts at 0 s, each later one a sample period after the last one ended.
					double fastEnd = -0.01;
					for (int fetch = 0; fetch < 2; fetch++)
					{
						// About 300 ms at 100 Hz is roughly 30 samples, and at 20 Hz about 6; the
						// ranges below allow for timing spread.
						Thread.Sleep(300);
						system.PrepareData();
						IMeasurementValues fastValues = fast.GetValues();
						IMeasurementValues slowValues = slow.GetValues();
						Assert.InRange(fastValues.Count, 20, 200);
						Assert.InRange(slowValues.Count, 4, 40);
						// Each fetch starts one 0.01 s period after the previous one ended, so no
						// sample is lost or repeated between fetches.
						Assert.Equal(fastEnd + 0.01, fastValues.StartTime, 6);
						Assert.Equal(fastValues.StartTime + (fastValues.Count - 1) * 0.01, fastValues.EndTime, 6);
						// At 20 Hz, consecutive sync timestamps lie 0.05 s apart.
						Assert.Equal(0.05, slowValues.TimeStamps[1] - slowValues.TimeStamps[0], 6);
						fastEnd = fastValues.EndTime;
					}
					system.StopDaq();
					// A fetch after StopDaq brings no values.
					system.PrepareData();
					Assert.Equal(0, fast.GetValues().Count);
				}
				gateway.Disconnect();
			}
		}
	}
}
