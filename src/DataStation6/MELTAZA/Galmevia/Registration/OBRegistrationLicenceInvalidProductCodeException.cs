
/*
 * A narrower OBRegistrationException type whose constructor forwards both arguments to the base
 * and adds no state.
 */
namespace MELTAZA.Galmevia.Registration
{
    public class OBRegistrationLicenceInvalidProductCodeException : OBRegistrationException
    {
        public OBRegistrationLicenceInvalidProductCodeException(int code, string message)
            : base(code, message)
        {
        }
    }
}
