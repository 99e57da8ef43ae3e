// Stand-in for the vendor's Common API (Seldavik.Api.Common): the environment, one per process, that scans and connects
// devices through the device plug-ins found beside this assembly (Seldavik.Custom.*.dll).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Seldavik.Api.Common.Core.DllInterfacing;
using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Entities.Problems;

namespace Seldavik.Api.Common
{
    public class DaqEnvironment : IDisposable
    {
        static readonly object s_Lock = new object();
        static DaqEnvironment s_Instance;

        readonly List<IDevicePlugin> m_Plugins;

        DaqEnvironment()
        {
            // CodeBase: where the assembly was loaded from, also when it runs from a shadow copy.
            string folder = Path.GetDirectoryName(new Uri(typeof(DaqEnvironment).Assembly.CodeBase).LocalPath);
            m_Plugins = Directory.GetFiles(folder, "Seldavik.Custom.*.dll").OrderBy(file => file, StringComparer.Ordinal)
                .SelectMany(file => Assembly.LoadFrom(file).GetExportedTypes())
                .Where(type => typeof(IDevicePlugin).IsAssignableFrom(type) && !type.IsAbstract)
                .Select(type => (IDevicePlugin)Activator.CreateInstance(type)).ToList();
        }

        public static DaqEnvironment GetInstance()
        {
            lock (s_Lock)
            {
                if (s_Instance == null)
                {
                    s_Instance = new DaqEnvironment();
                }
                return s_Instance;
            }
        }

        public List<Device> Scan()
        {
            List<Device> devices = new List<Device>();
            foreach (IDevicePlugin plugin in m_Plugins)
            {
                foreach (Device device in plugin.Scan())
                {
                    device.Plugin = plugin;
                    devices.Add(device);
                }
            }
            return devices;
        }

        public bool Connect(Device device, out List<Problem> problems)
        {
            problems = new List<Problem>();
            device.Plugin.Connect(device, problems);
            device.IsConnected = problems.Count == 0;
            return device.IsConnected;
        }

        public void Disconnect(Device device)
        {
            if (device.IsConnected)
            {
                device.Plugin.Disconnect(device);
                device.IsConnected = false;
            }
        }

        /// <summary>Releases the plug-ins; the next GetInstance makes a new environment.</summary>
        public void Dispose()
        {
            lock (s_Lock)
            {
                foreach (IDevicePlugin plugin in m_Plugins)
                {
                    plugin.Dispose();
                }
                if (s_Instance == this)
                {
                    s_Instance = null;
                }
            }
        }
    }
}
