using System;
using System.Collections;
using System.IO.Ports;
using System.Management;

namespace MELTAZA.PETS.VelnoRo.OBCommPort
{
    /// <summary>
    /// Tag for bytes that go out on the line as they are.
    /// </summary>
    public class CmdTag
    {
    }

    /// <summary>
    /// Tag for one byte that switches DTR: 1 high, 0 low.
    /// </summary>
    public class DTRCtrlCmdTag : CmdTag
    {
    }

    /// <summary>
    /// Tag for one byte that switches RTS: 1 high, 0 low.
    /// </summary>
    public class RTSCtrlCmdTag : CmdTag
    {
    }

    /// <summary>
    /// A serial port as a data source. Name is the port's friendly name with the port in
    /// brackets, e.g. "USB Serial Port (COM7)". Pin changes are reported as a PortStatus1 status
    /// info.
    /// </summary>
    public class OBCommPort : OBBinStreamController
    {
        /// <summary>
        /// Levels of the modem input lines.
        /// </summary>
        public class PortStatus1
        {
            public bool DSR;
            public bool CTS;
            public bool CD;
            public bool RI;
        }

        public class PortSettings
        {
            private OBCommPort owner;
            private int baudrate;

            internal PortSettings(OBCommPort owner, int baudrate)
            {
                this.owner = owner;
                this.baudrate = baudrate;
            }

            /// <summary>
            /// Takes effect at once on an open port.
            /// </summary>
            public int Baudrate
            {
                get { return baudrate; }
                set
                {
                    baudrate = value;
                    if (owner.port != null && owner.port.IsOpen)
                        owner.port.BaudRate = value;
                }
            }
        }

        private string portName;
        private SerialPort port;
        private PortSettings settings;
        private Handshake handshake;

        public OBCommPort(string friendlyName, string portName, int baudrate, Handshake handshake)
            : base(friendlyName)
        {
            this.portName = portName;
            this.handshake = handshake;
            settings = new PortSettings(this, baudrate);
        }

        public PortSettings Settings
        {
            get { return settings; }
        }

        public string PortName
        {
            get { return portName; }
        }

        /// <summary>
        /// One port for each serial port of the machine, named by its friendly name where the
        /// system tells it.
        /// </summary>
        public static OBCommPort[] GetPorts(int baudrate, Handshake handshake)
        {
            Hashtable friendly = new Hashtable();
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_PnPEntity WHERE Name LIKE '%(COM%'"))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        string name = (string)obj["Name"];
                        int s = name.LastIndexOf("(COM");
                        friendly[name.Substring(s + 1, name.IndexOf(')', s) - s - 1)] = name;
                    }
                }
            }
            catch (Exception)
            {
            }
            ArrayList ports = new ArrayList();
            foreach (string name in SerialPort.GetPortNames())
            {
                string friendlyName = friendly.ContainsKey(name) ? (string)friendly[name] : "Serial Port (" + name + ")";
                ports.Add(new OBCommPort(friendlyName, name, baudrate, handshake));
            }
            return (OBCommPort[])ports.ToArray(typeof(OBCommPort));
        }

        protected override void OpenStream()
        {
            port = new SerialPort(portName, settings.Baudrate, Parity.None, 8, StopBits.One);
            port.Handshake = handshake;
            port.DtrEnable = true;
            port.RtsEnable = true;
            port.PinChanged += new SerialPinChangedEventHandler(port_PinChanged);
            port.Open();
            RaiseStatusInfo(GetStatus());
        }

        protected override void CloseStream()
        {
            if (port != null)
            {
                port.PinChanged -= new SerialPinChangedEventHandler(port_PinChanged);
                port.Close();
                port = null;
            }
        }

        protected override int ReadStream(byte[] buffer, int timeout)
        {
            if (port.BytesToRead == 0)
            {
                System.Threading.Thread.Sleep(timeout);
                if (port.BytesToRead == 0)
                    return 0;
            }
            return port.Read(buffer, 0, Math.Min(buffer.Length, port.BytesToRead));
        }

        protected override void WriteStream(byte[] bytes, uint uiSize, object info)
        {
            if (port == null || !port.IsOpen)
                return;
            if (info is DTRCtrlCmdTag)
                port.DtrEnable = bytes[0] == 1;
            else if (info is RTSCtrlCmdTag)
                port.RtsEnable = bytes[0] == 1;
            else
                port.Write(bytes, 0, (int)uiSize);
        }

        private PortStatus1 GetStatus()
        {
            PortStatus1 status = new PortStatus1();
            status.DSR = port.DsrHolding;
            status.CTS = port.CtsHolding;
            status.CD = port.CDHolding;
            return status;
        }

        private void port_PinChanged(object sender, SerialPinChangedEventArgs e)
        {
            PortStatus1 status = GetStatus();
            status.RI = e.EventType == SerialPinChange.Ring;
            RaiseStatusChange(DataSourceStatus.PinStatusChange);
            RaiseStatusInfo(status);
        }
    }
}
