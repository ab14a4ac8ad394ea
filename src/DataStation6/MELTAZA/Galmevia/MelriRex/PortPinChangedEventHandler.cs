/*
 * Declares a handler signature taking a sender and a PortPinStatusChangedEventArgs.
 */
namespace MELTAZA.Galmevia.MelriRex
{
    public delegate void PortPinStatusChangedEventHandler(object sender, PortPinStatusChangedEventArgs e);

}
