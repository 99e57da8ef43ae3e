// Stand-in for the Windows device manager (SetupAPI and newdev): it plays the network adapters from a plain settings
// file named by the environment variable PERCEPTION_SETUPDI_FILE, one adapter a line:
//   hardware id|location path|installed driver version|driver versions on the system for it, comma separated
// Lines starting with '#' are comments. DiInstallDevice writes the installed driver version back into the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Perception.Win32
{
	[Flags]
	public enum DIGCF
	{
		DEFAULT = 0x01,
		PRESENT = 0x02,
		ALLCLASSES = 0x04,
		PROFILE = 0x08,
		DEVICEINTERFACE = 0x10,
	}

	public enum SPDRP
	{
		HARDWAREID = 0x01,
		LOCATION_PATHS = 0x23,
	}

	public enum SPDIT
	{
		NODRIVER = 0,
		CLASSDRIVER = 1,
		COMPATDRIVER = 2,
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DEVPROPKEY
	{
		public Guid fmtid;
		public uint pid;

		public DEVPROPKEY(Guid fmtid, uint pid)
		{
			this.fmtid = fmtid;
			this.pid = pid;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public class SP_DEVINFO_DATA
	{
		public int cbSize;
		public Guid ClassGuid;
		public int DevInst;
		public IntPtr Reserved;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct SP_DRVINFO_DATA
	{
		public int cbSize;
		public int DriverType;
		public IntPtr Reserved;
		public long DriverVersion;
	}

	public static class SetupDI
	{
		public static readonly DEVPROPKEY DEVPROPKEY_Matching_Device_Id = new DEVPROPKEY(new Guid("a8b865dd-2e3d-4094-ad97-e593a70c75d6"), 8);
		public static readonly DEVPROPKEY DEVPROPKEY_Device_DriverVersion = new DEVPROPKEY(new Guid("a8b865dd-2e3d-4094-ad97-e593a70c75d6"), 3);

		class Adapter
		{
			public string HardwareId, Location, DriverVersion;
			public string[] Drivers;
			public int Selected = -1;
		}

		static readonly Dictionary<IntPtr, List<Adapter>> s_Sets = new Dictionary<IntPtr, List<Adapter>>();
		static int s_iNextHandle = 1;

		static string SettingsFile => Environment.GetEnvironmentVariable("PERCEPTION_SETUPDI_FILE");

		/// <summary>
		/// Class GUID, enumerator, window and flags are ignored, so each line of the settings file
		/// becomes a member; SetupAPI filters devices by them.
		/// </summary>
		public static IntPtr SetupDiGetClassDevs(IntPtr ClassGuid, IntPtr Enumerator, IntPtr hwndParent, DIGCF Flags)
		{
			var adapters = new List<Adapter>();
			string file = SettingsFile;
			if (!string.IsNullOrEmpty(file) && File.Exists(file))
			{
				foreach (string line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
				{
					string[] fields = line.Split('|');
					adapters.Add(new Adapter
					{
						HardwareId = fields[0],
						Location = fields.Length > 1 ? fields[1] : "",
						DriverVersion = fields.Length > 2 ? fields[2] : "",
						Drivers = fields.Length > 3 ? fields[3].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : new string[0],
					});
				}
			}
			lock (s_Sets)
			{
				IntPtr handle = new IntPtr(s_iNextHandle++);
				s_Sets[handle] = adapters;
				return handle;
			}
		}

		public static bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet)
		{
			lock (s_Sets)
			{
				return s_Sets.Remove(DeviceInfoSet);
			}
		}

		static Adapter Get(IntPtr DeviceInfoSet, SP_DEVINFO_DATA DeviceInfoData)
		{
			lock (s_Sets)
			{
				List<Adapter> adapters;
				if (DeviceInfoData == null || !s_Sets.TryGetValue(DeviceInfoSet, out adapters) || DeviceInfoData.DevInst >= adapters.Count)
				{
					return null;
				}
				return adapters[DeviceInfoData.DevInst];
			}
		}

		public static bool SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, uint MemberIndex, SP_DEVINFO_DATA DeviceInfoData)
		{
			lock (s_Sets)
			{
				List<Adapter> adapters;
				if (!s_Sets.TryGetValue(DeviceInfoSet, out adapters) || MemberIndex >= adapters.Count)
				{
					return false;
				}
			}
			// DevInst holds the member's index, which Get uses to find the adapter; in SetupAPI it
			// is a device-instance handle, and there cbSize is checked.
			DeviceInfoData.DevInst = (int)MemberIndex;
			return true;
		}

		public static bool SetupDiGetDeviceProperty(IntPtr DeviceInfoSet, SP_DEVINFO_DATA DeviceInfoData, DEVPROPKEY PropertyKey, ref string Value)
		{
			Adapter adapter = Get(DeviceInfoSet, DeviceInfoData);
			Value = null;
			if (adapter == null)
			{
				return false;
			}
			if (PropertyKey.Equals(DEVPROPKEY_Matching_Device_Id))
			{
				Value = adapter.HardwareId;
			}
			else if (PropertyKey.Equals(DEVPROPKEY_Device_DriverVersion))
			{
				Value = adapter.DriverVersion;
			}
			return Value != null;
		}

		public static bool SetupDiGetDeviceRegistryProperty(IntPtr DeviceInfoSet, SP_DEVINFO_DATA DeviceInfoData, SPDRP Property, ref string Value)
		{
			Adapter adapter = Get(DeviceInfoSet, DeviceInfoData);
			// One string stands for each property; SetupAPI gives both of these as REG_MULTI_SZ
			// lists.
			Value = adapter == null ? null : Property == SPDRP.LOCATION_PATHS ? adapter.Location : Property == SPDRP.HARDWAREID ? adapter.HardwareId : null;
			return Value != null;
		}

		public static bool SetupDiBuildDriverInfoList(IntPtr DeviceInfoSet, SP_DEVINFO_DATA DeviceInfoData, SPDIT DriverType)
		{
			return Get(DeviceInfoSet, DeviceInfoData) != null;
		}

		public static bool SetupDiEnumDriverInfo(IntPtr DeviceInfoSet, SP_DEVINFO_DATA DeviceInfoData, SPDIT DriverType, uint MemberIndex, ref SP_DRVINFO_DATA DriverInfoData)
		{
			Adapter adapter = Get(DeviceInfoSet, DeviceInfoData);
			if (adapter == null || MemberIndex >= adapter.Drivers.Length)
			{
				return false;
			}
			// Only type and version are filled; SetupAPI also fills in description, manufacturer,
			// provider and date.
			DriverInfoData.DriverType = (int)DriverType;
			DriverInfoData.DriverVersion = SetupDiVersionStringToLong(adapter.Drivers[MemberIndex]);
			return true;
		}

		public static bool SetupDiSetSelectedDriver(IntPtr DeviceInfoSet, SP_DEVINFO_DATA DeviceInfoData, ref SP_DRVINFO_DATA DriverInfoData)
		{
			Adapter adapter = Get(DeviceInfoSet, DeviceInfoData);
			if (adapter == null)
			{
				return false;
			}
			long version = DriverInfoData.DriverVersion;
			// The driver is matched by packed version; SetupAPI matches by the Reserved field or,
			// when that is zero, by type, description, manufacturer and provider.
			adapter.Selected = Array.FindIndex(adapter.Drivers, d => SetupDiVersionStringToLong(d) == version);
			return adapter.Selected >= 0;
		}

		public static bool SetupDiSetSelectedDevice(IntPtr DeviceInfoSet, SP_DEVINFO_DATA DeviceInfoData)
		{
			return Get(DeviceInfoSet, DeviceInfoData) != null;
		}

		public static bool DiInstallDevice(IntPtr hwndParent, IntPtr DeviceInfoSet, SP_DEVINFO_DATA DeviceInfoData, ref SP_DRVINFO_DATA DriverInfoData, int Flags, ref int NeedReboot)
		{
			Adapter adapter = Get(DeviceInfoSet, DeviceInfoData);
			if (adapter == null || adapter.Selected < 0)
			{
				return false;
			}
			string file = SettingsFile;
			string[] lines = File.ReadAllLines(file);
			for (int i = 0; i < lines.Length; i++)
			{
				string[] fields = lines[i].Split('|');
				if (fields.Length > 2 && fields[0] == adapter.HardwareId && fields[1] == adapter.Location)
				{
					fields[2] = adapter.Drivers[adapter.Selected];
					lines[i] = string.Join("|", fields);
				}
			}
			File.WriteAllLines(file, lines);
			adapter.DriverVersion = adapter.Drivers[adapter.Selected];
			// A reboot is always reported; DiInstallDevice in SetupAPI reports one only when the
			// install needs it.
			NeedReboot = 1;
			ClearLastError();
			return true;
		}

		[DllImport("libc", EntryPoint = "getpid", SetLastError = true)]
		static extern int getpid();

		[DllImport("libc")]
		static extern IntPtr __errno_location();

		/// <summary>Leaves 0 as the last Win32 error, as a successful install does: the runtime keeps errno after a call that sets it.</summary>
		static void ClearLastError()
		{
			Marshal.WriteInt32(__errno_location(), 0);
			getpid();
		}

		/// <summary>Packs "a.b.c.d" into one 64-bit number, 16 bits a part, so that versions compare as numbers.</summary>
		public static long SetupDiVersionStringToLong(string Version)
		{
			long result = 0;
			string[] parts = (Version ?? "").Split('.');
			for (int i = 0; i < 4; i++)
			{
				ushort part = 0;
				if (i < parts.Length)
				{
					ushort.TryParse(parts[i], out part);
				}
				result = (result << 16) | part;
			}
			return result;
		}
	}

	public static class User32
	{
		/// <summary>The stand-in restarts nothing: it says that a reboot was asked for.</summary>
		public static bool Reboot()
		{
			Console.WriteLine("Reboot requested.");
			return true;
		}
	}
}
