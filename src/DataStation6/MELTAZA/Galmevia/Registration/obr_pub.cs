/*
 * Declares the result, expiry-flag and product-id enumerations, three of which are return or
 * property types of the registration interface.
 */
namespace MELTAZA.Galmevia.Registration
{
    public enum eOBexpiryFlag
    {
        eObefQuitOnExpiry,
        eObefWarnOnExpiry
    }

    public enum eLicenseCheckResult
    {
        eLcrOK,
        eLcrExpired,
        eLcrFailed4AnyReason,
        
    }
    public enum DSProductID
    {
        standardID = 20,
        professionalID = 21,
        productionID = 22
        
    };
    public enum ClstID
    {
        standardID = 60,
    };

    public enum eRegValidationResult
    {
        eRvrRegistrationOK,
        eRvrRegistrationDSExpired,
        eRvrRegistrationAppExpired = 3,
        eRvrRegistrationDSAndAppExpired,
        /// <summary>
        /// Failed is set to 2 out of order, so the values run OK 0, DSExpired 1, Failed 2,
        /// AppExpired 3, DSAndAppExpired 4.
        /// </summary>
        eRvrRegistrationFailed = 2 
    }
}
