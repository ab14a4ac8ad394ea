using System;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Exception that is thrown when an attempt is made to modify a readonly property
    /// </summary>
    public class CannotModifyReadOnlyPropertyException : Exception
    {
        /// <summary>
        /// Reference to the IPropertiesCollection where an attempt was made to modify a readonly property
        /// </summary>
        private readonly IPropertiesCollection propertiesCollection;

        /// <summary>
        /// The collection is kept in a private field and is not exposed, so handlers cannot read it
        /// from the exception.
        /// </summary>
        public CannotModifyReadOnlyPropertyException(IPropertiesCollection propertiesCollection)
        {
            this.propertiesCollection = propertiesCollection;
        }

        /// <summary>
        /// Same as the constructor above, but also sets the message.
        /// </summary>
        public CannotModifyReadOnlyPropertyException(string message, IPropertiesCollection propertiesCollection) : base(message)
        {
            this.propertiesCollection = propertiesCollection;
        }

        /// <summary>
        /// Same as above, and also keeps the inner exception as the cause.
        /// </summary>
        public CannotModifyReadOnlyPropertyException(string message, IPropertiesCollection propertiesCollection, Exception innerException) : base(message, innerException)
        {
            this.propertiesCollection = propertiesCollection;
        }
    }
}
