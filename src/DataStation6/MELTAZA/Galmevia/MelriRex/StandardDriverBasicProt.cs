namespace MELTAZA.Galmevia.MelriRex
{
    /// <summary>
    /// Standard driver that talks to its device in the basic protocol (16-bit length and CRC)
    /// once the link is up.
    /// </summary>
    public class StandardDriverBasicProt : StandardDriver
    {
        public override void SendCmd(byte[] data, bool relaxedDeviceTo)
        {
            if (relaxedDeviceTo)
            {
                SetRelaxedDeviceTimeout();
            }
            if (Connected)
            {
                SendBasicProtocolCmd(data);
            }
        }
    }
}
