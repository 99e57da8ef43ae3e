/*
 * Turns gateway configuration files into devices and runs streaming sessions for them through
 * StreamingManager. Scan merges the configurations of all files, numbers them by position and
 * keeps only the gateways whose signal list can be built. Connect opens a session, waits for it to
 * initialize and keeps it in _connections under the device's unique ID, replacing any earlier one.
 * Disconnect removes that session and closes it. StartStreaming opens a separate session inside
 * PrivalixStream, which serves Read until it is disposed. The plugin's Dispose disposes the kept
 * sessions and then calls StreamingManager.Exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Seldavik.Api.Common.Core.DllInterfacing;
using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Entities.ConnectionInfos;
using Seldavik.Api.Common.Entities.Problems;
using Seldavik.Api.Common.Entities.Signals;
using Seldavik.Custom.Privalix.Helpers;
using Seldavik.Custom.Privalix.HardwareModel;
using Seldavik.Custom.Privalix.StreamingInterfacing;

using Perception.Win32;

namespace Seldavik.Custom.Privalix
{
    /// <summary>
    /// The Common API's device plug-in for Privalix gateways. Scan reads every gateway configuration file (*.xml) of the
    /// folder SELDAVIK_DRIVER_CONFIGURATION_FOLDER names (else of ConfigurationParser.DriverInformationFolder) and builds
    /// each gateway's signal list; a gateway that can't be connected for streaming is reported and left out.
    /// </summary>
    public class PrivalixPlugin : IDevicePlugin
    {
        /// <summary>
        /// When this variable is unset or empty, Scan reads
        /// ConfigurationParser.DriverInformationFolder instead.
        /// </summary>
        public const string ConfigurationFolderVariable = "SELDAVIK_DRIVER_CONFIGURATION_FOLDER";

        /// <summary>
        /// In ms
        /// </summary>
        private const int DATA_FETCHING_INTERVAL = 100;

        /// <summary>
        /// The sessions of the connected gateways, by unique ID
        /// </summary>
        private readonly Dictionary<string, StreamingManager> _connections = new Dictionary<string, StreamingManager>();

        public List<Device> Scan()
        {
            List<Configuration> configurations = new List<Configuration>();
            string folder = Environment.GetEnvironmentVariable(ConfigurationFolderVariable);
            if (string.IsNullOrEmpty(folder))
            {
                folder = ConfigurationParser.DriverInformationFolder;
            }
            // A folder that doesn't exist gives no configurations and an empty device list, not an
            // exception.
            if (Directory.Exists(folder))
            {
                // Ordinal sorting gives the same file order, and so the same StreamingUniqueID
                // values, on every scan. For example, "B.xml" comes before "a.xml".
                foreach (string file in Directory.GetFiles(folder, "*.xml").OrderBy(name => name, StringComparer.Ordinal))
                {
                    List<Configuration> found = ConfigurationParser.ParseConfigurationXMLFile(file, new MAC_Address());
                    // This runs before AddRange, so it compares each file's configurations with
                    // those of the files read before it.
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
                // A gateway whose signal list can't be built is logged as a warning and skipped,
                // and the scan goes on with the next one.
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
            // Each call makes a new session. Inside the try, a failure disposes that session and
            // becomes a Problem instead of an exception.
            StreamingManager manager = new StreamingManager(DATA_FETCHING_INTERVAL);
            try
            {
                manager.Connect(gateway);
                manager.WaitUntilStreamingIsInitialized(gateway);
                // The earlier session for the same gateway is closed only once the new one has
                // initialized. If the new one fails, the previous session stays connected.
                Disconnect(device);
                this._connections[device.GetUniqueID()] = manager;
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
            if (this._connections.TryGetValue(device.GetUniqueID(), out manager))
            {
                // The entry is removed before the session is closed, so it is gone even if
                // Disconnect throws.
                this._connections.Remove(device.GetUniqueID());
                manager.Disconnect((PrivalixDevice)device);
                manager.Dispose();
            }
        }

        public IDeviceStream StartStreaming(Device device, IList<Signal> signals, int timeout)
        {
            // Every signal must be a PrivalixSignal, or the cast throws while the list is built.
            return new PrivalixStream((PrivalixDevice)device, signals.Cast<PrivalixSignal>().ToList(), timeout);
        }

        public void Dispose()
        {
            // Exit is called only after every kept session has been disposed.
            foreach (StreamingManager manager in this._connections.Values)
            {
                manager.Dispose();
            }
            this._connections.Clear();
            StreamingManager.Exit();
        }

        /// <summary>
        /// A streaming session of its own for one measurement of a gateway
        /// </summary>
        private class PrivalixStream : IDeviceStream
        {
            private readonly PrivalixDevice _device;
            private readonly StreamingManager _manager;

            public PrivalixStream(PrivalixDevice device, List<PrivalixSignal> signals, int timeout)
            {
                this._device = device;
                // The stream's own session, separate from any session that Connect keeps.
                this._manager = new StreamingManager(DATA_FETCHING_INTERVAL);
                try
                {
                    // The steps run in this order: connect, initialize, register the signals,
                    // start, then wait until streaming runs. The constructor returns only once
                    // streaming runs. On failure it disposes the session and rethrows, so the
                    // caller gets no stream.
                    this._manager.Connect(device);
                    this._manager.WaitUntilStreamingIsInitialized(device);
                    this._manager.RegisterSignals(device, signals);
                    this._manager.StartStreaming(device, timeout);
                    this._manager.WaitUntilStreamingIsRunning(device);
                }
                catch
                {
                    this._manager.Dispose();
                    throw;
                }
            }

            public int Read(int signalIndex, double[] buffer)
            {
                return this._manager.ReadMeasurements(this._device, signalIndex, buffer);
            }

            public void Dispose()
            {
                // Streaming stops before the disconnect, and the session is disposed last.
                this._manager.StopStreaming(this._device);
                this._manager.Disconnect(this._device);
                this._manager.Dispose();
            }
        }
    }
}
