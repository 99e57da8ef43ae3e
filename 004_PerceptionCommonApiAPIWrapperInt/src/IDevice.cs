namespace Perception.CommonApi.APIWrapper.Interfaces
{
    public interface IDevice
    {
        /// <summary>
        /// Is connected with task?
        /// </summary>
        bool IsConnected { get; }
        /// <summary>
        /// Firmware Version (as string)
        /// </summary>
        string FirmwareVersion { get; }
        /// <summary>
        /// Get Unique ID (of this module)
        /// </summary>
        string UUID { get; }
        /// <summary>
        /// get Module type as string
        /// </summary>
        string ModuleType { get; }
        /// <summary>
        /// Get IP
        /// </summary>
        string IpAddress { get; }
        /// <summary>
        /// get Port
        /// </summary>
        int Port { get; }
        /// <summary>
        /// get Name
        /// </summary>
        string Name { get; }
        /// <summary>
        /// get Submask
        /// </summary>
        string SubNetMask { get; }
        /// <summary>
        /// get Gateway
        /// </summary>
        string GateWay { get; }
        /// <summary>
        /// get MacAdress with colon (": ")
        /// </summary>
        string MacAddress { get; }
        /// <summary>
        /// Get Serialnumber (unique)
        /// </summary>
        string SerialNumber { get; }
        /// <summary>
        /// Get Connectors
        /// </summary>
        IConnectors Connectors { get; }
        /// <summary>
        /// Get Number of connectors
        /// </summary>
        int ConnectorCount { get; }
        /// <summary>
        /// Connect this device to a running system
        /// </summary>
        /// <returns>return true, if connected (or no error)</returns>
        bool Connect();
        /// <summary>
        /// Disconnect device from system
        /// </summary>
        void Disconnect();
    }
}
