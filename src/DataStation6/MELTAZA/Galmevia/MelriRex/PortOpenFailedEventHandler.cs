/*
 * Declares a handler signature taking a sender and a PortOpenFailedEventArgs.
 */
namespace MELTAZA.Galmevia.MelriRex
{
    public delegate void PortOpenFailedEventHandler(object sender, PortOpenFailedEventArgs e);

}
