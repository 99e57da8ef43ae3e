// Stand-in for the Common API's hosting of its Privalix gateway plug-in (Seldavik.Custom.Privalix, whose own classes do
// the work). Scan reads every gateway configuration file (*.xml) of the folder the environment variable
// SELDAVIK_DRIVER_CONFIGURATION_FOLDER names (else of ConfigurationParser.DriverInformationFolder) and builds each
// gateway's signal list; a gateway the streaming library can't connect is reported and left out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Perception.Win32;
using Seldavik.Api.Common.Core.DllInterfacing;
using Seldavik.Api.Common.Core.Streaming;
using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Entities.ConnectionInfos;
using Seldavik.Api.Common.Entities.Problems;
using Seldavik.Api.Common.Entities.Signals;
using Seldavik.Api.Common.Exceptions;
using Seldavik.Custom.Privalix;
using Seldavik.Custom.Privalix.Helpers;
using Seldavik.Custom.Privalix.HardwareModel;
using Seldavik.Custom.Privalix.StreamingInterfacing;

namespace Seldavik.Api.Common.Privalix
{
    public class PrivalixPlugin : IDevicePlugin
    {
        public const string ConfigurationFolderVariable = "SELDAVIK_DRIVER_CONFIGURATION_FOLDER";

        /// <summary>In ms.</summary>
        const int DataFetchingInterval = 100;

        /// <summary>The sessions of the connected gateways, by unique ID.</summary>
        readonly Dictionary<string, StreamingManager> m_Connections = new Dictionary<string, StreamingManager>();

        public List<Device> Scan()
        {
            List<Configuration> configurations = new List<Configuration>();
            string folder = Environment.GetEnvironmentVariable(ConfigurationFolderVariable);
            if (string.IsNullOrEmpty(folder))
            {
                folder = ConfigurationParser.DriverInformationFolder;
            }
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.xml").OrderBy(name => name, StringComparer.Ordinal))
                {
                    List<Configuration> found = ConfigurationParser.ParseConfigurationXMLFile(file, new MAC_Address());
                    ConfigurationParser.RemoveDuplicateConfigurations(configurations, found);
                    configurations.AddRange(found);
                }
            }

            List<Device> devices = new List<Device>();
            for (int index = 0; index < configurations.Count; index++)
            {
                Configuration configuration = configurations[index];
                PrivalixDevice device = new PrivalixDevice()
                {
                    Name = configuration.Name,
                    SerialNo = configuration.MacAddress,
                    ConnectionInfo = new StreamingConnectionInfo(configuration.Address, configuration.StreamingPort, configuration.HttpPort),
                    StreamingUniqueID = index + 1,
                };
                try
                {
                    CommunicationManager.BuildSignalList(device);
                    devices.Add(device);
                }
                catch (Exception ex)
                {
                    percLib32.PERC_LOG("PrivalixPlugin", string.Format("The gateway {0} at {1} is left out: {2}", configuration.Name, configuration.Address, ex.Message), percLib32.PercLogCategory.Warning);
                }
            }
            return devices;
        }

        public void Connect(Device device, List<Problem> problems)
        {
            PrivalixDevice gateway = (PrivalixDevice)device;
            StreamingManager manager = new StreamingManager(DataFetchingInterval);
            try
            {
                manager.Connect(gateway);
                manager.WaitUntilStreamingIsInitialized(gateway);
                Disconnect(device);
                m_Connections[device.GetUniqueID()] = manager;
            }
            catch (Exception ex)
            {
                manager.Dispose();
                problems.Add(new Problem(ex.Message));
            }
        }

        public void Disconnect(Device device)
        {
            StreamingManager manager;
            if (m_Connections.TryGetValue(device.GetUniqueID(), out manager))
            {
                m_Connections.Remove(device.GetUniqueID());
                manager.Disconnect((PrivalixDevice)device);
                manager.Dispose();
            }
        }

        public IDeviceStream StartStreaming(Device device, IList<Signal> signals, int timeout)
        {
            return new PrivalixStream((PrivalixDevice)device, signals.Cast<PrivalixSignal>().ToList(), timeout);
        }

        public void Dispose()
        {
            foreach (StreamingManager manager in m_Connections.Values)
            {
                manager.Dispose();
            }
            m_Connections.Clear();
            StreamingManager.Exit();
        }

        /// <summary>A streaming session of its own for one measurement of a gateway.</summary>
        class PrivalixStream : IDeviceStream
        {
            readonly PrivalixDevice m_Device;
            readonly StreamingManager m_Manager;
            readonly int m_nSessionID;

            public PrivalixStream(PrivalixDevice device, List<PrivalixSignal> signals, int timeout)
            {
                m_Device = device;
                m_Manager = new StreamingManager(DataFetchingInterval);
                m_nSessionID = StreamingIDGenerator.LastID;
                try
                {
                    m_Manager.Connect(device);
                    m_Manager.WaitUntilStreamingIsInitialized(device);
                    m_Manager.RegisterSignals(device, signals);
                    m_Manager.StartStreaming(device, timeout);
                    m_Manager.WaitUntilStreamingIsRunning(device);
                }
                catch
                {
                    m_Manager.Dispose();
                    throw;
                }
            }

            public int Read(int signalIndex, double[] buffer)
            {
                uint nRead;
                int result = Seldavik.Custom.Privalix.StreamingInterfacing.NativeMethods.SELDAVIK_Stream_ReadSessionDeviceSignalMeasurements(m_nSessionID, m_Device.StreamingUniqueID, signalIndex, buffer, (uint)buffer.Length, out nRead);
                if (result != 0)
                {
                    throw new StreamingInvalidDataException(string.Format("Streaming error code {0}: {1}", result, m_Manager.GetLastErrorText(m_Device)));
                }
                return (int)nRead;
            }

            public void Dispose()
            {
                m_Manager.StopStreaming(m_Device);
                m_Manager.Disconnect(m_Device);
                m_Manager.Dispose();
            }
        }
    }
}
