/*
 * Error codes with explicit values, where zero means no error.
 */
namespace MELTAZA.Galmevia.MelriRex
{
    public enum PNPError
    {
        None = 0,
        DeviceToNew = 1,
    };
}
