/*
 * Pins the rules under the scan and the measurement: how channel names are cleaned and numbered,
 * which gateway entries the configuration parser keeps or drops, and how sync and async value
 * snapshots derive times and validity. Parse writes a temporary XML file and parses it. MAC
 * addresses are resolved through Resolver, whose fixed answers drive the MAC-based duplicate
 * checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Perception.CommonApi.APIWrapper;
using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Enums;
using Seldavik.Api.Privalix.Helpers;
using Seldavik.Custom.Privalix;
using Seldavik.Custom.Privalix.Helpers;
using Xunit;

namespace CommonApi.Tests
{
	/// <summary>The rules the scan and the measurement rest on.</summary>
	public class RuleTests : IDisposable
	{
		/// <summary>Resolves as SendARP does on this machine: loopback gateways have no neighbour entry ("- - -").</summary>
		class Resolver : IMacResolver
		{
			/// <summary>
			/// .7 and .8 share one MAC, so they count as duplicates. .10 resolves to null, meaning
			/// no MAC at all. Every other address gets the unresolved marker.
			/// </summary>
			public string GetMacAddress(string IPAddress)
			{
				switch (IPAddress)
				{
					case "127.0.0.7":
					case "127.0.0.8":
						return "02:00:00:00:00:07";
					case "127.0.0.10":
						return null;
					default:
						return "- - -";
				}
			}
		}

		/// <summary>
		/// One temporary file per test instance, rewritten by each Parse and deleted in Dispose.
		/// </summary>
		readonly string m_File = Path.GetTempFileName();

		public void Dispose()
		{
			File.Delete(m_File);
		}

		List<Configuration> Parse(params string[] gateways)
		{
			File.WriteAllText(m_File, "<Configuration>" + string.Concat(gateways) + "</Configuration>");
			return ConfigurationParser.ParseConfigurationXMLFile(m_File, new Resolver());
		}

		[Fact]
		public void ChannelNameSupport_ReplacesInvalidCharactersAndNumbersDuplicates()
		{
			ChannelNameSupport support = new ChannelNameSupport();
			Assert.Equal(NameRegistrationResult.Succes, support.RegisterName("Speed"));
			Assert.Equal(NameRegistrationResult.Failed_Duplicate, support.RegisterName("Speed"));
			// RegisterName refuses a dotted or blank name rather than cleaning it; only
			// CreateUniqueValidName changes names.
			Assert.Equal(NameRegistrationResult.Failed_InvalidName, support.RegisterName("Oil.Temp"));
			Assert.Equal(NameRegistrationResult.Failed_InvalidName, support.RegisterName(" "));

			// Traced: in "a+b (c)" the +, space, ( and ) each become an underscore. "Speed" is
			// already registered above, so its copies become Speed_001 and Speed_002. A blank name
			// becomes _Empty.
			string[] names = { "a+b (c)", "Speed", "Speed", " " };
			for (int n = 0; n < names.Length; n++)
			{
				support.CreateUniqueValidName(ref names[n]);
				// Registering each cleaned name is what makes the next duplicate take the next
				// number.
				support.RegisterName(names[n]);
			}
			Assert.Equal(new[] { "a_b__c_", "Speed_001", "Speed_002", "_Empty" }, names);
		}

		[Fact]
		public void ConfigurationParser_KeepsOnlyGatewaysWithNameAddressAndMac()
		{
			// Only A survives: an empty name, a missing Address or a null MAC each drop an entry.
			// HttpPort "x" is not a number, so A falls back to 80.
			List<Configuration> found = Parse(
				"<Gateway Name=\"A\" Address=\"127.0.0.1\" StreamingPort=\"9000\" HttpPort=\"x\" />",
				"<Gateway Name=\"\" Address=\"127.0.0.2\" />",
				"<Gateway Name=\"NoAddress\" />",
				"<Gateway Name=\"NoMac\" Address=\"127.0.0.10\" />");
			Assert.Equal(new[] { "A" }, found.Select(configuration => configuration.Name));
			Assert.Equal(9000, found[0].StreamingPort);
			Assert.Equal(80, found[0].HttpPort);
			// A missing file gives an empty list rather than an exception.
			Assert.Empty(ConfigurationParser.ParseConfigurationXMLFile(m_File + ".missing", new Resolver()));
		}

		[Fact]
		public void ConfigurationParser_DropsGatewaysWithTheSameAddressNameOrResolvedMac()
		{
			// B repeats A's address. "a" differs from A only by case, so names compare
			// case-insensitively. E shares D's resolved MAC. All three are dropped.
			List<Configuration> found = Parse(
				"<Gateway Name=\"A\" Address=\"127.0.0.1\" />",
				"<Gateway Name=\"B\" Address=\"127.0.0.1\" />",
				"<Gateway Name=\"a\" Address=\"127.0.0.5\" />",
				"<Gateway Name=\"C\" Address=\"127.0.0.6\" />",
				"<Gateway Name=\"D\" Address=\"127.0.0.7\" />",
				"<Gateway Name=\"E\" Address=\"127.0.0.8\" />");
			// Unresolved MACs ("- - -") are no duplicates of each other.
			Assert.Equal(new[] { "A", "C", "D" }, found.Select(configuration => configuration.Name));

			List<Configuration> more = Parse("<Gateway Name=\"F\" Address=\"127.0.0.6\" />", "<Gateway Name=\"G\" Address=\"127.0.0.11\" />");
			// Removes from the second list each entry duplicating one in the first: F repeats C's
			// address, and G is new.
			ConfigurationParser.RemoveDuplicateConfigurations(found, more);
			Assert.Equal(new[] { "G" }, more.Select(configuration => configuration.Name));
		}

		[Fact]
		public void SyncSnapshot_TimesFromStartAndRate_CopiedFromTheLibrary()
		{
			double[] samples = { 1, 2, 3, 4 };
			// The single timestamp of 100 s is the start; a sync snapshot derives every other time
			// from it and the rate.
			MeasurementValues values = new MeasurementValues(samples, new[] { 100.0 }, new[] { MeasurementValueState.Valid }, false);
			// At 2 Hz the times are 100, 100.5, 101 and 101.5, so EndTime = 100 + (4 − 1) / 2 =
			// 101.5.
			WSyncMeasurementValues snapshot = new WSyncMeasurementValues(values, 2m);
			// Changing the source array after construction must not reach the snapshot, so it
			// copies the values.
			samples[0] = 9;

			Assert.Equal(4, snapshot.Count);
			Assert.Equal(1, snapshot.Values[0]);
			Assert.Equal(101.5, snapshot.EndTime);
			Assert.Equal(new[] { 100, 100.5, 101, 101.5 }, snapshot.TimeStamps);
			Assert.True(snapshot.SampleValid(3));
		}

		[Fact]
		public void AsyncSnapshot_TimesAndStatesPerSample()
		{
			MeasurementValues values = new MeasurementValues(new double[] { 1, 2, 3 }, new[] { 10, 10.5, 11.25 },
				new[] { MeasurementValueState.Valid, MeasurementValueState.Invalid, MeasurementValueState.Valid }, true);
			WAsyncMeasurementValues snapshot = new WAsyncMeasurementValues(values);

			Assert.True(snapshot.OverrunOccured);
			Assert.Equal(11.25, snapshot.EndTime);
			// Index 1 holds the Invalid state, and index 5 lies past the three samples; both count
			// as not valid.
			Assert.Equal(new[] { true, false, true, false }, new[] { 0, 1, 2, 5 }.Select(snapshot.SampleValid));
			// Subtracting the 10 s origin gives times relative to it, while TimeStamps keeps the
			// raw times.
			Assert.Equal(new[] { 0, 0.5, 1.25 }, snapshot.GetCorrectedTimestamps(10));
			Assert.Equal(new[] { 10, 10.5, 11.25 }, snapshot.TimeStamps);
		}
	}
}
