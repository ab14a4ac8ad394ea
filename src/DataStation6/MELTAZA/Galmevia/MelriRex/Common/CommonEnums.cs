namespace MELTAZA.Galmevia.MelriRex.Common
{
  /// <summary>
  /// Specifies the communication channel BAUD rate.
  /// </summary>
  public enum BaudRates 
  {
     Baud_9600     = 9600,
     Baud_19200    = 19200, 
     Baud_38400    = 38400, 
     Baud_57600    = 57600,
     Baud_115200   = 115200,
  }

  /// <summary>
  /// Specifies the type of the channel used for connecting to the device.
  /// </summary>
  public enum ConnectionType 
  {
     /// <summary>
     /// If an USB/LWL interface is used for communication.
     /// </summary>
     UsbLwl = 0,

     /// <summary>
     /// If Bluetooth is used for connecting to the device.
     /// </summary>
     Bluetooth = 1
  }

  /// <summary>
  /// Specifies, what to do with a device it it is connected.
  /// </summary>
  public enum ConnectionMethod
  {    
    /// <summary>
    /// Manual mode.
    /// </summary>
    Manual = 0,

    /// <summary>
    /// Automatic mode.
    /// </summary>
    Automatic = 1,

    /// <summary>
    /// Fixed mode.
    /// </summary>
    Fixed = 2
  }
}
