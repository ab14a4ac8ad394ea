
/*
 * A separate OBRegistrationException subtype, so callers can catch this failure case on its own.
 */
namespace MELTAZA.Galmevia.Registration
{
    public class OBRegistrationLicenceFailedWrongLicenceCodeException : OBRegistrationException
    {
        public OBRegistrationLicenceFailedWrongLicenceCodeException(int code, string message)
            : base(code, message)
        {
           
        }
    }
}
