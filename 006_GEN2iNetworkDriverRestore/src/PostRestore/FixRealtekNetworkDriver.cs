/*
 * Rolls one PCI network adapter back to a driver no newer than a fixed version limit. Run builds a
 * list of all present devices and passes it to CheckAndUpdateDriver once for each of two location
 * paths. That method uses GetDeviceInfo to find the device with the hard-coded hardware ID at that
 * location, and if its driver is above the limit, UpdateDriver installs the newest compatible
 * driver at or below it. If either install succeeds, Run waits for a key and reboots.
 */
using System;
using System.Runtime.InteropServices;
using Perception.Win32;

namespace PostRestore
{
  class FixRealtekNetworkDriver
  {
    const string c_RealTekNetwork = "pci\\ven_10ec&dev_8168&subsys_816810ec&rev_01";
    const string c_LocationFixed  = "PCIROOT(0)#PCI(0700)#PCI(0000)";
    const string c_LocationWired  = "PCIROOT(0)#PCI(0600)#PCI(0000)";
    /// <summary>
    /// This upper bound is shared by two methods: CheckAndUpdateDriver needs the current driver to
    /// exceed it, and UpdateDriver needs the replacement not to exceed it.
    /// </summary>
    static readonly long c_lMaxDriverVersion = SetupDI.SetupDiVersionStringToLong("7.17.304.2010");

    public static bool GetDeviceInfo(IntPtr hDevInfo, string strMatchingDeviceID, string strLocation, out SP_DEVINFO_DATA DeviceInfoData)
    {
      bool bRet = false;
      
      DeviceInfoData         = new SP_DEVINFO_DATA();
      DeviceInfoData.cbSize  = Marshal.SizeOf(DeviceInfoData);
      string strDeviceIDTest = null;
      uint iArrayPosition;

      // Walks the list by index until enumeration fails. An empty ID or location skips that check,
      // so with both empty the first device matches. Each check lower-cases both sides and needs
      // the whole property to equal the target, and a device lacking the property is skipped. On
      // true, DeviceInfoData describes the matching device.
      for (iArrayPosition = 0; SetupDI.SetupDiEnumDeviceInfo(hDevInfo, iArrayPosition, DeviceInfoData); iArrayPosition++)
      {
        if (!String.IsNullOrEmpty(strMatchingDeviceID))
        {
          SetupDI.SetupDiGetDeviceProperty(hDevInfo, DeviceInfoData, SetupDI.DEVPROPKEY_Matching_Device_Id, ref strDeviceIDTest);

          if (String.IsNullOrEmpty(strDeviceIDTest))
          {
            continue;
          }

          strDeviceIDTest = strDeviceIDTest.ToLower();

          if (strDeviceIDTest != strMatchingDeviceID.ToLower())
          {
            continue;
          }
          Console.WriteLine("Matching device ID {0}", strMatchingDeviceID);
        }
        if (!String.IsNullOrEmpty(strLocation))
        {
          SetupDI.SetupDiGetDeviceRegistryProperty(hDevInfo, DeviceInfoData, SPDRP.LOCATION_PATHS, ref strDeviceIDTest);

          if (String.IsNullOrEmpty(strDeviceIDTest))
          {
            continue;
          }
          
          strDeviceIDTest = strDeviceIDTest.ToLower();
          Console.WriteLine("Location path {0}, {1}", strDeviceIDTest, strLocation);
          if (strDeviceIDTest != strLocation.ToLower())
          {
            continue;
          }
        }
        bRet = true;
        break;
      }
      
      return bRet;
    }

    public static bool Run()
    {
      bool bFoundInstalled = false;
      // Comparing with -1 catches INVALID_HANDLE_VALUE, which SetupDiGetClassDevs returns on
      // failure.
      IntPtr hDevInfo = SetupDI.SetupDiGetClassDevs(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, DIGCF.PRESENT | DIGCF.ALLCLASSES);
      if (hDevInfo.ToInt64() == -1)
      {
        return false;
      }
      // The non-short-circuit |= makes sure both locations are checked and updated even when the
      // first one succeeds.
      bFoundInstalled |= CheckAndUpdateDriver(hDevInfo, c_LocationWired);
      bFoundInstalled |= CheckAndUpdateDriver(hDevInfo, c_LocationFixed);
      
      SetupDI.SetupDiDestroyDeviceInfoList(hDevInfo);

      if (!bFoundInstalled)
      {
        return false;
      }

      Console.WriteLine();
      Console.WriteLine("Your system needs to reboot in order to work with the system.");
      Console.WriteLine();
      Console.WriteLine("Press any key to exit the application...");

      // Draining buffered keys first keeps an earlier keypress from skipping the prompt and
      // rebooting at once.
      while (Console.KeyAvailable)
      {
        Console.ReadKey();
      }

      Console.ReadKey();

      User32.Reboot();

      return true;
    }

    static bool CheckAndUpdateDriver(IntPtr hDevInfo, string c_LocationWired)
    {
      SP_DEVINFO_DATA DeviceInfoData = null;
      string          strVersion     = null;
      //Is the device we want?
      if (GetDeviceInfo(hDevInfo, c_RealTekNetwork, c_LocationWired, out DeviceInfoData))
      {
        SetupDI.SetupDiGetDeviceProperty(hDevInfo, DeviceInfoData, SetupDI.DEVPROPKEY_Device_DriverVersion, ref strVersion);
        Console.WriteLine("Found RealTek Network Device wired, driver version {0}", strVersion);
        // Only a driver newer than the limit triggers a rollback; at or below the limit, false is
        // returned and nothing is installed.
        if (SetupDI.SetupDiVersionStringToLong(strVersion) > c_lMaxDriverVersion)
        {
          return UpdateDriver(hDevInfo, DeviceInfoData);
        }
      }
      return false;
    }

    private static bool UpdateDriver(IntPtr hDevInfo, SP_DEVINFO_DATA DeviceInfoData)
    {
      int       iIndex;
      long      lStoredDriverVersion = 0;
      int       iGoodDriverIndex = -1;
      bool      bSuccess         = false;
      SP_DRVINFO_DATA  DriverInfoData = new SP_DRVINFO_DATA();
      DriverInfoData.cbSize  = Marshal.SizeOf(DriverInfoData);

      // A failure here is only logged, and the enumeration still runs.
      if (!SetupDI.SetupDiBuildDriverInfoList(hDevInfo, DeviceInfoData, SPDIT.COMPATDRIVER))
      {
        int iRet = Marshal.GetLastWin32Error();
        Console.WriteLine("Error occured while retrieving the device driver list {0}", iRet);
      }

      for (iIndex = 0; SetupDI.SetupDiEnumDriverInfo(hDevInfo, DeviceInfoData, SPDIT.COMPATDRIVER, (uint)iIndex, ref DriverInfoData); iIndex++)
      {
        // Keeps the highest version that is not above the limit. Example: entry 0 is above the
        // limit, and entry 2 is newer than entry 1 but both are below it. Entry 0 is skipped,
        // entry 1 is stored, then entry 2 replaces it, so iGoodDriverIndex ends at 2.
        if (DriverInfoData.DriverVersion <= c_lMaxDriverVersion &&
            DriverInfoData.DriverVersion > lStoredDriverVersion)
        {
          lStoredDriverVersion = DriverInfoData.DriverVersion;
          iGoodDriverIndex     = iIndex;
        }
      }
      int iRebootRequired = 0;
      if (iGoodDriverIndex != -1)
      {
        // The loop has overwritten DriverInfoData with later entries, so the chosen entry is
        // fetched again before it is selected and installed.
        SetupDI.SetupDiEnumDriverInfo(hDevInfo, DeviceInfoData, SPDIT.COMPATDRIVER, (uint)iGoodDriverIndex, ref DriverInfoData);
        SetupDI.SetupDiSetSelectedDriver(hDevInfo, DeviceInfoData, ref DriverInfoData);
        SetupDI.SetupDiSetSelectedDevice(hDevInfo, DeviceInfoData);
        // The return value of DiInstallDevice decides the result. The last Win32 error only picks
        // which message is printed, and the message shows the version in hexadecimal.
        bSuccess = SetupDI.DiInstallDevice(IntPtr.Zero, hDevInfo, DeviceInfoData, ref DriverInfoData, 0 /*Dont force install*/, ref iRebootRequired);
        int iRet = Marshal.GetLastWin32Error();
        if (iRet == 0)
        {
          Console.WriteLine("Driver found and installed successfully {0,8:X} {1} {2}", lStoredDriverVersion, iGoodDriverIndex, iRet);
        }
        else
        {
          Console.WriteLine("Driver found but installation failed with error code {0,8:X} {1} {2}", lStoredDriverVersion, iGoodDriverIndex, iRet);
        }
      }
      else
      {
        Console.WriteLine("Couldn't find a suitable driver");
      }

      return bSuccess;
    }
  }
}
