using System;
using MELTAZA.Galmevia.MelriRex.Common;

namespace MELTAZA.Galmevia.MelriRex
{
    /// <summary>
    /// Provides user accessible functions for the port settings.
    /// </summary>
    [Serializable]
    public class ComPortSettings
    {
        /// <summary>
        /// Defaults used until the caller sets other values: 9600 baud on COM1.
        /// </summary>
        private int baudRate = 9600;
        /// <summary>
        /// Access to the serial port baudrate.
        /// </summary>
        public int BaudRate { get { return baudRate; } set { baudRate = value; } }
      
        private string portName = "COM1";
        /// <summary>
        /// Access to the serial port name or number.
        /// </summary>
        public string PortName { get { return portName; } set { portName = value; } }

        private ConnectionMethod connectionMethod;
        /// <summary>
        /// Access to the connection method.
        /// </summary>
        public ConnectionMethod ConnectionMethod { get { return connectionMethod; } set { connectionMethod = value; } }

        private ConnectionType connectionType;
        /// <summary>
        /// Access to the connection type.
        /// </summary>
        public ConnectionType ConnectionType { get { return connectionType; } set { connectionType = value; } }
        
        /// <summary>
        /// Stored lower case to match BluetoothDevice.Address when comparing.
        /// </summary>
        private string bluetoothAddress = "";
        /// <summary>
        /// Access to the bluetooth address.
        /// </summary>
        public string BluetoothAddress { get { return bluetoothAddress; } set { bluetoothAddress = value.ToLower(); } }
        
        private string bluetoothName = "";
        /// <summary>
        /// Access to the bluetooth name.
        /// </summary>
        public string BluetoothName { get { return bluetoothName; } set { bluetoothName = value; } }

        private string bluetoothAuthPin = "";
        /// <summary>
        /// Access to bluetooth auth PIN.
        /// </summary>
        public string BluetoothAuthPin { get { return bluetoothAuthPin; } set { bluetoothAuthPin = value.Trim(); } }
        
        private System.IO.Ports.Handshake handshake;
        public System.IO.Ports.Handshake Handshake { get { return handshake; } set { handshake = value; } }

    }

    /// <summary>
    /// Provides user accessible functions to control/read serial port lines.
    /// </summary>
    public class ComPortLines
    {
        /// <summary>
        /// Both lines default to enabled.
        /// </summary>
        private bool rtsEnabled = true;
        /// <summary>
        /// Access to RTS line (if exists).
        /// </summary>
        public bool RtsEnabled { get { return rtsEnabled; } set { rtsEnabled = value; } }

        private bool dtrEnabled = true;
        /// <summary>
        /// Access to DTR line (if exists).
        /// </summary>
        public bool DtrEnabled { get { return dtrEnabled; } set { dtrEnabled = value; } }
    }
}
