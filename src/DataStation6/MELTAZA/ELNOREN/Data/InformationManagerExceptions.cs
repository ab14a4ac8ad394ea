using System;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Thrown if information manager not configured when needed.
    /// </summary>
    public class InformationManagerNotConfiguredException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InformationManagerNotConfiguredException"/> class.
        /// </summary>
        public InformationManagerNotConfiguredException()
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="InformationManagerNotConfiguredException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public InformationManagerNotConfiguredException(string message)
            : base(message)
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="InformationManagerNotConfiguredException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The inner exception.</param>
        public InformationManagerNotConfiguredException(string message, Exception innerException)
            : base(message, innerException)
        {}
    }

    /// <summary>
    /// Thrown if trying to set content in signable set when fixed permissions.
    /// </summary>
    public class SignableSetContentException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignableSetContentException"/> class.
        /// </summary>
        public SignableSetContentException()
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="SignableSetContentException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public SignableSetContentException(string message)
            : base(message)
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="SignableSetContentException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The inner exception.</param>
        public SignableSetContentException(string message, Exception innerException)
            : base(message, innerException)
        {}
    }
}
