using System;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Specifies the result of a Plugin Action.
    /// </summary>
    public enum ActionResult
    {
        /// <summary>
        /// The result was unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// The action was successful.        
        /// </summary>
        Success,

        /// <summary>
        /// The action failed.        
        /// </summary>
        Failure,

        /// <summary>
        /// An error occurred in performing the action.
        /// </summary>
        Error,

        /// <summary>
        /// An alternative type of return (not failure or error).
        /// </summary>
        Other,

        // Further names used across the code base. A response that no handler touched keeps
        // Unknown, so the "not handled" names share its value.
        NotHandled = Unknown,
        NotPerformed = Unknown,
        DidNotPerform = Unknown,
        Nothing = Unknown,
        NoActionTaken = Unknown,
        SourceDidNotUnderstand = Unknown,
        ACTION_RESULT_NOT_HANDLED = Unknown,
        Successful = Success,
        Succeeded = Success,
        OK = Success,
        DataOK = Success,
        Performed = Success,
        PerformedOK = Success,
        Completed = Success,
        ActionComplete = Success,
        Handled = Success,
        ACTION_RESULT_HANDLED = Success,
        Failed = Failure,
        Fail = Failure,
        Unsuccessful = Failure,
        Unable = Failure,
        InvalidAction = Error,
        InvalidOperation = Error,
        RequiredParameterNotFound,
        DataNotAvailable,
        ReturnDirectly
    }

}
