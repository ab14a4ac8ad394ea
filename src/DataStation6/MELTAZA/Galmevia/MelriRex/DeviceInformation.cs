using System;

namespace MELTAZA.Galmevia.MelriRex
{
    /// <summary>
    /// Identity of a device as its plug-and-play record tells it (see PNPDeviceInfo).
    /// </summary>
    public class DeviceInformation
    {
        public string DeviceClassID { get; set; }
        public string DeviceID { get; set; }
        public string VendorID { get; set; }
        public string Programmer { get; set; }
        public string SerialNumber { get; set; }
        public Version HardwareVersion { get; set; }
        public Version SoftwareVersion { get; set; }
    }
}
