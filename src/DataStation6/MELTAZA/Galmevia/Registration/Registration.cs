/*
 * Enumerations for licensing: the outcome of a licence check, whether to quit or warn on expiry,
 * and the result of validating a registration.
 */
namespace MELTAZA.Galmevia.Registration
{
    public enum eLicenseCheckResult
    {
        eLcrOK,
        eLcrExpired,
        eLcrFailed4AnyReason,
    }//eoE
    public enum eOBexpiryFlag
    {
        eObefQuitOnExpiry,
        eObefWarnOnExpiry,
    }//eoE
    public enum eRegValidationResult
    {
        eRvrRegistrationOK,
        eRvrRegistrationExpired,
        eRvrRegistrationFailed
    }//eoE
}
