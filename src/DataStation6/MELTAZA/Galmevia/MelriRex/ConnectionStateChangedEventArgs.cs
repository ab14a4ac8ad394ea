/*
 * Declares a handler signature taking a sender and a ConnectionStateChangedEventArgs.
 */
namespace MELTAZA.Galmevia.MelriRex
{
    public delegate void ConnectionStateChangedEventHandler(object sender, ConnectionStateChangedEventArgs e);
}
