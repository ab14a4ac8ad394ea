
/*
 * Exception subtype that lets handlers catch this case apart from other OBRegistrationException
 * failures.
 */
namespace MELTAZA.Galmevia.Registration
{
    public class OBRegistrationLicenceExpiredException : OBRegistrationException
    {
        /// <summary>
        /// Passes the numeric code and message straight to the base constructor.
        /// </summary>
        public OBRegistrationLicenceExpiredException(int code, string message)
            : base(code, message)
        {
        }
    }
}
