using MELTAZA.Galmevia.MelriRex.Common;

namespace MELTAZA.Galmevia.MelriRex
{
    /// <summary>
    /// Provides global timing elements.
    /// </summary>
    public class DeviceConfig
    {
        private StandardDriver driver;
        private DeviceTimingStruct timings;
   
        public DeviceConfig (StandardDriver driver)
	    {
            // Several properties below read and write the driver directly, so it must not be null.
            this.driver = driver;
            timings = new DeviceTimingStruct();
	    }

        /// <summary>Access to device timings.</summary>
        public DeviceTimingStruct Timings { get { return timings; } }

        /// <summary>
        /// Not set by the constructor; stays null until assigned.
        /// </summary>
        private string[] bluetoothName; /// <summary>Access to bluetooth id prefix.</summary>
        public string[] BluetoothIdString { get { return bluetoothName; } set { bluetoothName = value; } }
        
        private int[] bluetoothAssignedNum; /// <summary>Access to bluetooth assigned numbers.</summary>
        public int[] BluetoothAssignedNum { get { return bluetoothAssignedNum; } set { bluetoothAssignedNum = value; } }

        /// <summary>
        /// Access to alive command string.
        /// </summary>
        public string AliveCmd
        {
            get
            {
                // No value is cached here; the driver owns the setting.
                return driver.AliveCmd;
            }
            set
            {
                driver.AliveCmd = value;
            }
        }

        /// <summary>
        /// Access to property for automatic device connection timeout detection.
        /// </summary>
        public bool ConnectionMonitoring
        {
            get
            {
                return driver.AutoDeviceTimeoutDetection;
            }
            set
            {
                driver.AutoDeviceTimeoutDetection = value;
            }
        }          

        /// <summary>
        /// Access to property for device id checking.
        /// </summary>
        public bool AcceptAllProducts
        {
            get
            {
                return driver.AcceptAll;
            }
            set
            {
                driver.AcceptAll = value;
            }
        }
        /// <summary>
        /// Access to property to provide supported device id numbers.
        /// </summary>
        public string[] DeviceId
        {
            get
            {
                return driver.DeviceId;
            }
            set
            {
                driver.DeviceId = value;
            }      
        }     
    }

    /// <summary>
    /// Provides device timings for serial and bluetooth connection.
    /// </summary>
    public class DeviceTiming
    {
        private int connectionTimeout;
        private int connectionTimeoutStartup;
        private int intervalAliveCmd;
        private int maxCmdDelay;

        /// <summary>Device timeout time.</summary>
        public int ConnectionTimeout { get { return connectionTimeout; } set { connectionTimeout = value; } }
        /// <summary>Device connection timeout (Startup only).</summary>
        public int ConnectionTimeoutStartup { get { return connectionTimeoutStartup; } set { connectionTimeoutStartup = value; } }
        /// <summary>The interval between two alive commands</summary>
        public int IntervalAliveCmd { get { return intervalAliveCmd; } set { intervalAliveCmd = value; } }        
        /// <summary>
        /// Maximum time between command request and execution.
        /// Used for communication timeout detection.
        /// A communication timeout is expected if 2*MaxCmdDelay expired since the 
        /// last received response.
        /// </summary>
        public int MaxCmdDelay { get { return maxCmdDelay; } set { maxCmdDelay = value; } }
    }

    /// <summary>
    /// Provides device timings for serial and bluetooth connection.
    /// </summary>
    public class DeviceTimingStruct
    {
        DeviceTiming lwl;
        DeviceTiming bluetooth;

        internal DeviceTimingStruct()
        {
            // Both timings exist from construction, so callers can set values without null checks.
            lwl = new DeviceTiming();
            bluetooth = new DeviceTiming();
        }        

        /// <summary>Device timing for serial connection</summary>
        public DeviceTiming Lwl { get { return lwl; } }
        /// <summary>Device timing for bluetooth connection</summary>
        public DeviceTiming Bluetooth { get { return bluetooth; } }        
    }
}
