/*
 * Declares a two-value enum that tells an internal mode from an external one.
 */
namespace MELTAZA.ELNOREN.Tools
{
    public enum EncMode
    {
        Internal,
        External
    }
}
