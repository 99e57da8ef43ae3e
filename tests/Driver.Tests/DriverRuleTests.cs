/*
 * Checks the rules under the driver's jobs: which types the mainframe factory accepts, firmware
 * version parsing, round trips of the connection XML, the naming of recorders and channels on
 * connect, and the channel limit. The tests build FakeDevice objects of a chosen shape instead of
 * scanning. The Connect helper hands one to DrvMainframe_Privalix with a fresh monitor, passing
 * over the factory, which refuses without a key.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Perception.Driver.CommonApi;
using Perception.Driver.CommonApi.Helpers;
using Perception.Driver.CommonApi.HWNodes.Mainframe;
using PerceptionDriver;
using Version = Perception.Driver.CommonApi.Helpers.Version;
using Xunit;

namespace Driver.Tests
{
	/// <summary>The rules the driver's jobs rest on.</summary>
	public class DriverRuleTests
	{
		/// <summary>
		/// The connection XML is empty and Connect's result is ignored; callers read the outcome
		/// from the recorders or from a COMException it throws.
		/// </summary>
		static DrvMainframe Connect(FakeDevice device)
		{
			DrvMainframe mainframe = new DrvMainframe_Privalix(new DrvCommonApiConfigurationMonitor(), new DrvScannedMF_Privalix(device));
			mainframe.Connect(PlazaConnectionType.PlazaConnectionPerceptionProtocol, string.Empty, "user", "station", string.Empty);
			return mainframe;
		}

		[Fact]
		public void Factory_KeepsOnlySupportedLicensedTypes_AndRefusesWithNoKey()
		{
			DrvCommonApiMFFactory factory = new DrvCommonApiMFFactory();
			// With no key neither type is supported, yet Create still wraps every device. The
			// gateway type gets one recorder per connector (one here, two in the naming test) and
			// other types get the generic wrapper with 0 recorders.
			Assert.False(factory.IsSupportedType("PrivalixGW"));
			Assert.False(factory.IsSupportedType("MX1609"));

			DrvScannedMF gateway = factory.Create(new FakeDevice("PrivalixGW", new FakeConnector("a")));
			Assert.IsType<DrvScannedMF_Privalix>(gateway);
			Assert.Equal(1, gateway.NumberOfRecorders);
			DrvScannedMF other = factory.Create(new FakeDevice("MX1609"));
			Assert.IsType<DrvScannedMF_Generic>(other);
			Assert.Equal(0, other.NumberOfRecorders);

			// Even for the gateway type, CreateMainframe returns null when there is no key.
			Assert.Null(factory.CreateMainframe(gateway.GetConnectionXML("{id}"), new DrvCommonApiConfigurationMonitor(), gateway));
		}

		[Fact]
		public void Version_ParsesFirmwareStrings()
		{
			// With four parts, Build packs the third and fourth as third × 100000 + fourth: 3 ×
			// 100000 + 4 = 300004, and 37 × 100000 + 12 = 3700012. With three parts, Build is 0.
			Version version = new Version("01.02.03.04");
			Assert.Equal(new[] { 1, 2, 300004 }, new[] { version.Major, version.Minor, version.Build });
			version = new Version("7.26.37.12");
			Assert.Equal(3700012, version.Build);
			version = new Version("1.2.3");
			Assert.Equal(new[] { 1, 2, 0 }, new[] { version.Major, version.Minor, version.Build });
			// A part that is not a number reads as -1 while the others still parse; null gives
			// zeros for all three.
			version = new Version("x.2");
			Assert.Equal(new[] { -1, 2 }, new[] { version.Major, version.Minor });
			version = new Version(null);
			Assert.Equal(new[] { 0, 0, 0 }, new[] { version.Major, version.Minor, version.Build });
		}

		[Fact]
		public void XMLHelper_ConnectArgumentsGiveBackTypeAddressUuidAndName()
		{
			// The name holds <, > and &, so reading it back unchanged shows the XML escaping
			// round-trips.
			FakeDevice device = new FakeDevice("PrivalixGW") { Name = "Line <1> & 2" };
			string xml = XMLHelper.GetConnectionXML(device, "{id}");

			string address, uuid;
			Assert.True(XMLHelper.GetAddressFromXML(xml, out address, out uuid));
			Assert.Equal("127.0.0.1", address);
			Assert.Equal("PrivalixGW@127.0.0.1", uuid);
			Assert.Equal("PrivalixGW", XMLHelper.GetMainframeTypeFromXML(xml));
			Assert.Equal("Line <1> & 2", XMLHelper.GetMainframeNameFromXML(xml));

			// Text that is not XML gives false with no address, and an empty name rather than an
			// exception.
			Assert.False(XMLHelper.GetAddressFromXML("Gateway A", out address, out uuid));
			Assert.Equal(string.Empty, XMLHelper.GetMainframeNameFromXML("Gateway A"));
		}

		[Fact]
		public void Connect_NumbersRecordersAndNamesUnnamedChannels()
		{
			// Connectors become recorders A and B in the order given. An empty channel name is
			// replaced by "Ch" plus the recorder letter and the channel number, so the second
			// channel of recorder B becomes "Ch B2".
			DrvMainframe mainframe = Connect(new FakeDevice("PrivalixGW", new FakeConnector("In 1"), new FakeConnector("Torque", "")));

			Assert.Equal(new[] { "Recorder A", "Recorder B" }, new[] { mainframe.get_Recorder(1).Name, mainframe.get_Recorder(2).Name });
			IDrvCtrlRecorder second = mainframe.get_Recorder(2);
			Assert.Equal(new[] { "Torque", "Ch B2" }, new[] { second.get_Channel(1).Name, second.get_Channel(2).Name });
			// Recorder indexes start at 1; an index past the count gives null.
			Assert.Null(mainframe.get_Recorder(3));
		}

		[Fact]
		public void Connect_RefusesMoreChannelsThanSupported()
		{
			// The limit is 900 channels in a 64-bit process and 400 in a 32-bit one. Exactly the
			// limit on one connector connects.
			int limit = IntPtr.Size == 8 ? 900 : 400;
			string[] names = Enumerable.Range(1, limit).Select(n => "In " + n).ToArray();
			Assert.Equal(limit, Connect(new FakeDevice("PrivalixGW", new FakeConnector(names))).get_Recorder(1).NumChannels);

			// One extra channel on a second connector throws, so the limit counts channels across
			// all recorders. The unchecked cast is needed because the code exceeds int.MaxValue.
			COMException refused = Assert.Throws<COMException>(() => Connect(new FakeDevice("PrivalixGW", new FakeConnector(names), new FakeConnector("one more"))));
			Assert.Equal(unchecked((int)0x8106360C), refused.ErrorCode);
		}
	}
}
