/*
 * Discovers a device's signals through a temporary streaming session and builds the device's
 * channel model from them. Every signal path becomes one channel holding one signal, all on a
 * single connector at position 0. The signals are then registered and streaming is started, so
 * that sample rates and units can be read. Streaming is stopped again before the session is
 * disposed. Each wait blocks until the device reaches the named state or its timeout passes.
 */
using System.Collections.Generic;
using Seldavik.Api.Privalix.Helpers;
using Seldavik.Api.Common.Entities.Channels;
using Seldavik.Api.Common.Entities.Connectors;
using Seldavik.Api.Common.Entities.Signals;
using Seldavik.Custom.Privalix.HardwareModel;
using Perception.Win32;

namespace Seldavik.Custom.Privalix.StreamingInterfacing
{
    internal class CommunicationManager
    {
        internal static void BuildSignalList(PrivalixDevice device)
        {
            // A data fetching interval of 0 makes StartStreaming choose a packet rate of 0.
            using (StreamingManager manager = new StreamingManager(0))
            {

                ChannelNameSupport support = new ChannelNameSupport();

                manager.Connect(device);
                manager.WaitUntilStreamingIsInitialized(device);

                List<string> signals = manager.GetSignalPathList(device);

                List<PrivalixSignal> deviceSignals = new List<PrivalixSignal>();
                PrivalixConnector connector = new PrivalixConnector();
                connector.Position = 0;

                for (int index = 0; index < signals.Count; ++index)
                {
                    string rawName = signals[index];
                    string cleanName = rawName;

                    PrivalixChannel channel = new PrivalixChannel();
                    // Channel names must be unique within ChannelNameSupport, so a clashing name
                    // is rewritten and registered again. The signal still keeps the raw path as
                    // its name and reference.
                    if (support.RegisterName(cleanName) != NameRegistrationResult.Succes)
                    {
                        support.CreateUniqueValidName(ref cleanName);
                        percLib32.PERC_ASSERT_WARNING(support.RegisterName(cleanName) == NameRegistrationResult.Succes);
                    }

                    channel.Name = cleanName;
                    channel.ConnectorPosition = connector.Position;
                    // The channel position equals the signal's list index, which RegisterSignals
                    // also uses as the native signal id.
                    channel.Position = index;

                    PrivalixSignal newSignal = new PrivalixSignal()
                    {
                        Name = rawName,
                        SignalReference = rawName,
                        IsMeasurable = true
                    };

                    deviceSignals.Add(newSignal);

                    channel.Signals.Add(newSignal);
                    connector.Channels.Add(channel);
                }

                device.Connectors.Add(connector);

                manager.RegisterSignals(device, deviceSignals);

                manager.StartStreaming(device);
                manager.WaitUntilStreamingIsRunning(device);

                manager.FillMetadata(device, deviceSignals);

                manager.StopStreaming(device);
                manager.WaitUntilStreamingIsInitialized(device);
            }
        }
    }
}
