
/*
 * OBRegistrationException subtype whose constructor forwards the code and message to the base
 * unchanged.
 */
namespace MELTAZA.Galmevia.Registration
{
    public class OBRegistrationProductNotRegisteredException : OBRegistrationException
    {
        public OBRegistrationProductNotRegisteredException(int code, string message)
            : base(code, message)
        {
           
        }
    }
}
