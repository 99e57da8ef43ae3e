using System;
using System.IO;
using PostRestore;
using Xunit;

namespace GEN2iNetworkDriverRestore.Tests
{
	// Runs the restore as Program.Main does after its questions, on the device manager stand-in's settings file.
	[Collection("SetupDI settings")]
	public class FixRealtekNetworkDriverTests : IDisposable
	{
		const string Realtek = @"pci\ven_10ec&dev_8168&subsys_816810ec&rev_01";
		const string Wired = "PCIROOT(0)#PCI(0600)#PCI(0000)";
		const string Fixed = "PCIROOT(0)#PCI(0700)#PCI(0000)";
		readonly string m_File = Path.GetTempFileName();

		public FixRealtekNetworkDriverTests()
		{
			Environment.SetEnvironmentVariable("PERCEPTION_SETUPDI_FILE", m_File);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("PERCEPTION_SETUPDI_FILE", null);
			File.Delete(m_File);
		}

		string Restore(bool rebooted, params string[] adapters)
		{
			File.WriteAllLines(m_File, adapters);
			TextWriter original = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try
			{
				Assert.Equal(rebooted, FixRealtekNetworkDriver.Run());
			}
			finally
			{
				Console.SetOut(original);
			}
			return output.ToString();
		}

		string InstalledVersion(int line) => File.ReadAllLines(m_File)[line].Split('|')[2];

		[Fact]
		public void RestoreInstallsTheHighestDriverAtOrBelowTheLimitAndAsksForReboot()
		{
			string output = Restore(true, Realtek + "|" + Wired + "|8.1.0.2020|7.10.1.2000,7.17.304.2010,8.1.0.2020");

			Assert.Equal("7.17.304.2010", InstalledVersion(0));
			Assert.Contains("Driver found and installed successfully", output);
			Assert.Contains("Reboot requested.", output);
		}

		[Fact]
		public void RestoreBranches()
		{
			// The adapter at the second location is restored too.
			Restore(true, Realtek + "|" + Fixed + "|8.1.0.2020|7.17.304.2010,7.10.1.2000");
			Assert.Equal("7.17.304.2010", InstalledVersion(0));

			// A driver already at or below the limit, and another device at the location, are left alone, with no reboot.
			Restore(false, Realtek + "|" + Wired + "|7.10.1.2000|7.17.304.2010", @"pci\ven_8086&dev_1533|" + Fixed + "|9.0.0.0|7.17.304.2010");
			Assert.Equal("7.10.1.2000", InstalledVersion(0));
			Assert.Equal("9.0.0.0", InstalledVersion(1));

			// No driver at or below the limit on the system: nothing is installed, it says so, and there is no reboot.
			string output = Restore(false, Realtek + "|" + Wired + "|8.1.0.2020|8.0.0.1");
			Assert.Equal("8.1.0.2020", InstalledVersion(0));
			Assert.Contains("Couldn't find a suitable driver", output);
		}
	}
}
