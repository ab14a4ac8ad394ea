/*
 * Defines the errors that registration code reports. A base exception carries an integer code
 * alongside its message, and four subtypes let callers catch a specific licensing failure by type.
 * An event-args type carries an error code and text to event handlers instead of being thrown.
 */
using System;
using MELTAZA.ELNOREN.Registration;

namespace MELTAZA.Galmevia.Registration
{
   /// <summary>
   /// The code is fixed at construction and exposed read-only, so handlers can branch on it as well
   /// as on the exception type.
   /// </summary>
   public class OBRegistrationException : System.ApplicationException
    {
        private int code;

        public OBRegistrationException(int code, string message)
            : base(message)
        {
            this.code = code;
        }

        public int Code
        {
            get
            {
                return code;
            }
        }
    }

    /// <summary>
    /// Like the three subtypes below, this class only forwards the code and message and adds no
    /// state of its own.
    /// </summary>
    public class OBRegistrationProductNotRegisteredException : OBRegistrationException
    {
        public OBRegistrationProductNotRegisteredException(int code, string message)
            : base(code, message)
        {

        }
    }

    public class OBRegistrationLicenceFailedWrongLicenceCodeException : OBRegistrationException
    {
        public OBRegistrationLicenceFailedWrongLicenceCodeException(int code, string message)
            : base(code, message)
        {

        }
    }

    public class OBRegistrationLicenceExpiredException : OBRegistrationException
    {
        public OBRegistrationLicenceExpiredException(int code, string message)
            : base(code, message)
        {

        }
    }

    public class OBRegistrationLicenceInvalidProductCodeException : OBRegistrationException
    {
        public OBRegistrationLicenceInvalidProductCodeException(int code, string message)
            : base(code, message)
        {

        }
    }

    /// <summary>
    /// The error code here is a long, while the exception code is an int.
    /// </summary>
    public class Wobr6runtEventArgs : System.EventArgs
    {
        private long lErrCode;
        private string strErrString;

        /// <summary>
        /// An instance made without arguments reports code 0 and an empty string rather than null.
        /// </summary>
        public Wobr6runtEventArgs()
        {
            lErrCode = 0;
            strErrString = string.Empty;
        }

        /// <summary>
        /// Both values are stored as passed, so a null string stays null in ErrString.
        /// </summary>
        public Wobr6runtEventArgs(long lErrCode, string strErrString)
        {
            this.lErrCode = lErrCode;
            this.strErrString = strErrString;
        }

        public long ErrCode
        {
            get
            {
                return lErrCode;
            }
        }

        public string ErrString
        {
            get
            {
                return strErrString;
            }
        }
    }
}
