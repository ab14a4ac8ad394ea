/*
 * Wraps a StandardDriver for callers. The constructor sets up the driver's port and device
 * settings and subscribes to its events. Connect checks the state, chooses the sources, narrows
 * them with a bus filter and starts the driver. The driver's received frames and state changes are
 * raised again with this object as sender, and Dispose undoes the subscriptions before disposing
 * the driver.
 */
using System;
using MELTAZA.Galmevia.MelriRex.Common;
using MELTAZA.PETS.VelnoRo;
using MELTAZA.PETS.VelnoRo.OBCommPort;

namespace MELTAZA.Galmevia.MelriRex
{
    /// <summary>
    /// Front end of the device stack for the editors and product interfaces: sets up a
    /// StandardDriver, connects it over a serial port or the Bluetooth adapter, and passes
    /// commands and received frames.
    /// </summary>
    public class OBComModul : IDisposable
    {
        public enum ErrorCode
        {
            NO_ERROR,
            /// <summary>No port to look for the device on, or no Bluetooth adapter.</summary>
            ERR_FOUND_THE_DEVICE,
            ERR_ALREADY_CONNECTED,
        }

        /// <summary>
        /// The constructor copies this into DeviceSettings.AliveCmd, so changing DeviceSettings
        /// later overrides it.
        /// </summary>
        public const string DEFAULT_ALIVE_CMD = "v";

        private StandardDriver driver;
        private IVirtualDataSource[] dataSources;
        private bool connectViaDongle;

        public event ProtocolReceivedEventHandler ProtocolReceived;
        // Dump frames come with ProtocolReceived while the driver's DumpDirectReceive is on (the
        // default); otherwise they wait in the driver's DumpProtocols queue.
        public event ProtocolReceivedEventHandler ElbowDumpProtocolReceived;
        public event ProtocolReceivedEventHandler HandDumpParotocolReceived;
        public event ConnectionStateChangedEventHandler ConnectionStateChanged;

        public OBComModul() : this(new StandardDriver())
        {
        }

        public OBComModul(StandardDriver driver)
        {
            // The constructor replaces any PortSettings and DeviceSettings the given driver
            // already had. DeviceConfig receives the driver, so the driver is assigned first.
            this.driver = driver;
            driver.PortSettings = new ComPortSettings();
            driver.DeviceSettings = new DeviceConfig(driver);
            driver.DeviceSettings.AliveCmd = DEFAULT_ALIVE_CMD;
            // Serial or USB connections and Bluetooth connections get separate connection
            // timeouts, 2000 and 3000.
            driver.DeviceSettings.Timings.Lwl.ConnectionTimeout = 2000;
            driver.DeviceSettings.Timings.Bluetooth.ConnectionTimeout = 3000;
            driver.AliveCmdIntervalBackup = OBBluetoothDriver.STD_ALIVE_CMD_INTERVAL;
            // These two subscriptions are the only link to the driver's events and must be removed
            // in Dispose.
            driver.ProtocolReceived += new ProtocolReceivedEventHandler(driver_ProtocolReceived);
            driver.ConnectionStateChanged += new ConnectionStateChangedEventHandler(driver_ConnectionStateChanged);
        }

        public StandardDriver Driver
        {
            get { return driver; }
        }

        public ComPortSettings PortSettings
        {
            get { return driver.PortSettings; }
        }

        public DeviceConfig DeviceSettings
        {
            get { return driver.DeviceSettings; }
        }

        /// <summary>
        /// The sources to look for the device on; null takes the serial ports of the machine.
        /// </summary>
        public IVirtualDataSource[] DataSources
        {
            get { return dataSources; }
            set { dataSources = value; }
        }

        public bool ConnectViaDongle
        {
            get { return connectViaDongle; }
            set { connectViaDongle = value; }
        }

        public ConnectionState ConnectionState
        {
            get { return driver.ConnectionState; }
        }

        /// <summary>
        /// Starts connecting; the progress is told by ConnectionStateChanged.
        /// </summary>
        public ErrorCode Connect()
        {
            ConnectionState state = driver.ConnectionState;
            // Connecting is refused unless the driver is Disconnected or Disconnecting. For
            // example, a driver in Connecting returns ERR_ALREADY_CONNECTED and nothing is
            // changed.
            if (state != ConnectionState.Disconnected && state != ConnectionState.Disconnecting)
                return ErrorCode.ERR_ALREADY_CONNECTED;

            IVirtualDataSource[] sources = dataSources;
            if (sources == null)
                sources = OBCommPort.GetPorts(PortSettings.BaudRate, PortSettings.Handshake);
            BusFilterItemCollection filters = driver.ChannelContainer.Filters;
            // Clearing the filters first keeps a filter from an earlier Connect from applying to
            // this one.
            filters.Clear();
            if (connectViaDongle)
            {
                BusFilterItem filter = new BusFilterItem();
                filter.Filter = OBBluetoothDriver.OB_BLUETOOTH_DONGLE_NAME;
                filters.Add(filter);
            }
            else if (PortSettings.ConnectionMethod == ConnectionMethod.Fixed)
            {
                BusFilterItem filter = new BusFilterItem();
                // With Fixed, the port name is wrapped in parentheses, so COM3 gives the filter
                // "(COM3)". Each source name is tested against it with Match.
                filter.Filter = "(" + PortSettings.PortName + ")";
                filters.Add(filter);
            }
            bool found = false;
            // Only filters[0] is consulted. With no filter, any source counts as found, but an
            // empty source array still ends in ERR_FOUND_THE_DEVICE.
            foreach (IVirtualDataSource source in sources)
            {
                if (filters.Count == 0 || filters[0].Match(source.Name))
                    found = true;
            }
            if (!found)
                return ErrorCode.ERR_FOUND_THE_DEVICE;

            // The driver receives every source, not only the one that matched the filter.
            driver.DataSources = sources;
            driver.ConnectingViaDongle = connectViaDongle;
            // The dongle path also switches PortSettings to Bluetooth. The serial path leaves
            // ConnectionType as it was.
            if (connectViaDongle)
            {
                PortSettings.ConnectionType = ConnectionType.Bluetooth;
                driver.ConnectionState = ConnectionState.BT_ConnectingDongle;
            }
            else
            {
                driver.ConnectionState = ConnectionState.Connecting;
            }
            // The state is set before Start, and Connect returns without waiting for the
            // connection to be made.
            driver.Start();
            return ErrorCode.NO_ERROR;
        }

        public void Disconnect()
        {
            driver.Disconnect();
        }

        public void SendCmd(byte[] data)
        {
            driver.SendCmd(data, false);
        }

        /// <summary>
        /// Waits for the frame that starts with the same byte as data; null on timeout.
        /// </summary>
        public byte[] SendCmdSync(byte[] data, uint timeout)
        {
            return driver.SendCmdSync(data, timeout);
        }

        public void Dispose()
        {
            // A new delegate with the same target and method compares equal, so this removes the
            // handler added in the constructor.
            driver.ProtocolReceived -= new ProtocolReceivedEventHandler(driver_ProtocolReceived);
            driver.ConnectionStateChanged -= new ConnectionStateChangedEventHandler(driver_ConnectionStateChanged);
            driver.DisposeEx();
        }

        private void driver_ProtocolReceived(object sender, ProtocolReceivedEventArgs e)
        {
            // With no subscribers, the frame is dropped. Otherwise it is passed on with this
            // object as sender.
            if (ProtocolReceived != null)
                ProtocolReceived(this, e);
        }

        private void driver_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            // State changes are forwarded the same way, with this object as sender.
            if (ConnectionStateChanged != null)
                ConnectionStateChanged(this, e);
        }
    }
}
