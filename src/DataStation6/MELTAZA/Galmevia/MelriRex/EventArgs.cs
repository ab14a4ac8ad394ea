using System;
using MELTAZA.PETS.VelnoRo.OBCommPort;
using MELTAZA.Galmevia.MelriRex.Common;

namespace MELTAZA.Galmevia.MelriRex
{
    /// <summary>
    /// Holds event data for protocol related event.
    /// </summary>
    public class ProtocolReceivedEventArgs : EventArgs
    {
        private byte[] data;
        /// <summary>Access to received data.</summary>
        public byte[] Data { get { return data; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="data">Received data.</param>
        public ProtocolReceivedEventArgs(byte[] data)
        {
            // The array is held by reference; later changes by the caller show through.
            this.data = data;
        }
    }

    /// <summary>
    /// Holds event data for port open failed event.
    /// </summary>
    public class PortOpenFailedEventArgs : EventArgs
    {
        private string portName;
        /// <summary>Access to serial port name.</summary>
        public string PortName { get { return portName; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="portName">Serial port name.</param>
        internal PortOpenFailedEventArgs(string portName)
        {
            // Internal so only this library raises the failure event.
            this.portName = portName;
        }        
    }

    /// <summary>
    /// Holds event data for connection state changed event.
    /// </summary>
    public class ConnectionStateChangedEventArgs : EventArgs
    {
        private ConnectionState newState;
        /// <summary>Access to new connection state.</summary>
        public ConnectionState NewState { get { return newState; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="newState">Connection state.</param>
        public ConnectionStateChangedEventArgs(ConnectionState newState)
        {
            this.newState = newState;
        }
    }

    /// <summary>
    /// Holds event dta for port status chagned event.
    /// </summary>
    public class PortPinStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Port pin status carries the state type from the remoting library unchanged.
        /// </summary>
        private OBCommPort.PortStatus1 portStatus;
        /// <summary>Access to port status.</summary>
        public OBCommPort.PortStatus1 PortStatus { get { return portStatus; } }

        /// <summary>
        /// Consnstructor.
        /// </summary>
        /// <param name="portStatus">Port status.</param>
        public PortPinStatusChangedEventArgs(OBCommPort.PortStatus1 portStatus)
        {
            this.portStatus = portStatus;
        }
    }
    
}
