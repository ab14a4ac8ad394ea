/*
 * Delegate type passing the dialog and the EMG bytes to print.
 */
namespace MELTAZA.Galmevia.ARCHIVE.PRINT
{
    public delegate void Printing(EMGDialog sender, byte[] emg);
}
