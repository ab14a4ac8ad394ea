/*
 * Carries a numeric registration error code with the message; GetValidSoftwareEdition catches it
 * and falls back to the Standard edition.
 */
using System;


namespace MELTAZA.Galmevia.Registration
{
    public class OBRegistrationException : ApplicationException
    {
        int code = 0;
        public OBRegistrationException(int code, string message)
            : base(message)
        {
            this.code = code;
        }
        public int Code
        {
            get { return code; }
        }
    }
}
