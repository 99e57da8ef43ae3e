/*
 * Wraps one Common API device found by a scan and presents it through the driver's
 * scanned-mainframe contract. Almost every property reads straight through to the device, so the
 * values follow the device object. Only the recorder count is fixed, taken once from the subclass
 * at construction. The class builds the connection XML and the mainframe description XML the host
 * asks for. It forwards connect and disconnect and keeps the base connected flag in step. The UUID
 * is the key the monitor uses to match devices between polls.
 */
using System;
using Perception.Driver.Base;
using System.Xml;
using PerceptionDriver;
using APIWrapper = Perception.CommonApi.APIWrapper;

namespace Perception.Driver.CommonApi
{
    public abstract class DrvScannedMF : ScannedMFBase
    {
        /// <summary>
        /// Kept for the object's lifetime; every pass-through property reads it.
        /// </summary>
        private APIWrapper.Interfaces.IDevice m_device;
        /// <summary>
        /// Cached from GetNumberOfRecorders in the constructor.
        /// </summary>
        private int m_NumberOfRecorders;

        /// <summary>
        /// Called from the base constructor before any subclass constructor body runs, so overrides
        /// must not rely on subclass fields; both shown overrides return constants.
        /// </summary>
        protected abstract int GetNumberOfRecorders();

        public DrvScannedMF(APIWrapper.Interfaces.IDevice device)
        {
            m_device = device;
            m_NumberOfRecorders = GetNumberOfRecorders();
        }

        #region implementation of ScannedMFBase
        public override string ModuleType
        {
            get
            {
                return m_device.ModuleType;
            }
        }

        public override string Name
        {
            get
            {
                return m_device.Name;
            }
        }

        public override string IPAddress
        {
            get
            {
                return m_device.IpAddress;
            }
        }

        public override int IPPort
        {
            get
            {
                return m_device.Port;
            }
        }

        public override string SubNetMask
        {
            get
            {
                return m_device.SubNetMask;
            }
        }

        public override string GatewayIPAddress
        {
            get
            {
                return m_device.GateWay;
            }
        }

        public override bool UsesDHCP
        {
            get
            {
                // Always false, so GetMainframeXML writes the non-DHCP resolve method.
                return false;
            }
        }

        public override string SerialNumber
        {
            get
            {
                return m_device.SerialNumber;
            }
        }

        public override string MACaddress
        {
            get
            {
                return m_device.MacAddress;
            }
        }

        public override string FirmwareVersion
        {
            get
            {
                return m_device.FirmwareVersion;
            }
        }

        public override int NumberOfRecorders
        {
            get
            {
                return m_NumberOfRecorders;
            }
        }

        //  See PlazaDrvInterface ScannedModuleInterface.cpp 
        //  Compose XML: UUID, Type, IP-address and port, subnet mask, serial number, MAC address 
        public override string GetConnectionXML(string driverID)
        {
            // Built from the raw device together with the caller's driver ID.
            return Helpers.XMLHelper.GetConnectionXML(m_device, driverID);
        }

        //  See WSoftLib WMsDrvScan.cpp GetDesc
        //  Compose XML: UUID, Type, IP-address and port, subnet mask, serial number, MAC address; 
        public override string GetMainframeXML()
        {
            // Produces Configuration/MainFrame with children in the order PhysicalName,
            // SerialNumber, Type, MacAddress, IPAddress, Port, IPMask, AddressResolveMethod,
            // Options, FirmwareVersion, RecorderCount.
            XmlDocument doc = new XmlDocument();

            XmlNode rootNode = doc.CreateElement("Configuration");
            doc.AppendChild(rootNode);

            XmlNode mfNode = doc.CreateElement("MainFrame");
            rootNode.AppendChild(mfNode);

            XmlNode tmpNode;
            tmpNode = doc.CreateElement("PhysicalName");
            tmpNode.InnerText = Name;
            mfNode.AppendChild(tmpNode);

            tmpNode = doc.CreateElement("SerialNumber");
            tmpNode.InnerText = SerialNumber;
            mfNode.AppendChild(tmpNode);

            tmpNode = doc.CreateElement("Type");
            tmpNode.InnerText = ModuleType;
            mfNode.AppendChild(tmpNode);

            tmpNode = doc.CreateElement("MacAddress");
            tmpNode.InnerText = MACaddress;
            mfNode.AppendChild(tmpNode);

            tmpNode = doc.CreateElement("IPAddress");
            tmpNode.InnerText = IPAddress;
            mfNode.AppendChild(tmpNode);

            tmpNode = doc.CreateElement("Port");
            // The port is written in decimal; for example 8080 becomes "8080".
            tmpNode.InnerText = IPPort.ToString();
            mfNode.AppendChild(tmpNode);

            tmpNode = doc.CreateElement("IPMask");
            tmpNode.InnerText = SubNetMask;
            mfNode.AppendChild(tmpNode);

            tmpNode = doc.CreateElement("AddressResolveMethod");
            tmpNode.InnerText = ConvertAddressResolveMethod(this.UsesDHCP);
            mfNode.AppendChild(tmpNode);

            // Options carries fixed flags: Pause, Subscriptions and Connection are 1 and Reboot is
            // 0, which matches Reboot below returning false.
            XmlNode optionsNode = doc.CreateElement("Options");
            optionsNode.InnerText = string.Empty;
            mfNode.AppendChild(optionsNode);

            tmpNode = doc.CreateElement("Pause");
            tmpNode.InnerText = "1";
            optionsNode.AppendChild(tmpNode);

            tmpNode = doc.CreateElement("Subscriptions");
            tmpNode.InnerText = "1";
            optionsNode.AppendChild(tmpNode);

            tmpNode = doc.CreateElement("Connection");
            tmpNode.InnerText = "1";
            optionsNode.AppendChild(tmpNode);

            tmpNode = doc.CreateElement("Reboot");
            tmpNode.InnerText = "0";
            optionsNode.AppendChild(tmpNode);

            tmpNode = doc.CreateElement("FirmwareVersion");
            tmpNode.InnerText = FirmwareVersion;
            mfNode.AppendChild(tmpNode);

            tmpNode = doc.CreateElement("RecorderCount");
            // Privalix devices report 1 here and generic ones 0.
            tmpNode.InnerText = NumberOfRecorders.ToString();
            mfNode.AppendChild(tmpNode);

            return doc.OuterXml;
        }

        public override bool IsConnectable
        {
            get { return true; }
        }

        public override bool IsConnectedStatus
        {
            get
            {
                // Live state from the device, unlike the flag that Connect and Disconnect set
                // through SetConnected.
                return m_device.IsConnected;
            }
        }

        public override bool Connect()
        {
            // The connected flag is set only when the device connection succeeds; a failed attempt
            // leaves it as it was.
            bool b = m_device.Connect();

            if (b)
            {
                SetConnected(true);
            }
            return b;
        }

        public override void Disconnect()
        {
            m_device.Disconnect();
            // The flag is cleared whatever the device's previous state.
            SetConnected(false);
        }

        public override bool Reboot(bool bCold)
        {
            // Reboot and network changes are not supported and report failure.
            return false;
        }

        public override bool ChangeNetworkSettings(bool bUseDHCP, string newIPAddress, string newSubnetMask)
        {
            return false;
        }

        public override void StartIdentification()
        {
        }

        public override void EndIdentification()
        {
        }
        #endregion

        public void Refresh()
        {
            
        }

        public string UUID
        {
            get
            {
                // Compared for equality by the monitor to reuse objects across polls and to
                // resolve caller XML.
                return m_device.UUID;
            }
        }

        public int ConnectorCount
        {
            get
            {
                return m_device.ConnectorCount;
            }
        }

        public APIWrapper.Interfaces.IConnector GetConnector(int index)
        {
            // The index goes straight to the device's connector collection.
            return m_device.Connectors[index];
        }
    }
}
