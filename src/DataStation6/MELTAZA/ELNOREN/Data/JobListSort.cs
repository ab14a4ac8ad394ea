namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Sort options for job lists.
    /// </summary>
    public enum JobListSort
    {
        /// <summary>
        /// Sort job list by date of creation, ascending.
        /// </summary>
        DateCreatedAscending,

        /// <summary>
        /// Sort job list by date of creation, descending.
        /// </summary>
        DateCreatedDescending,

        /// <summary>
        /// Sort job list by date of last modification, ascending.
        /// </summary>
        DateModifiedAscending,

        /// <summary>
        /// Sort job list by date of last modification, descending.
        /// </summary>
        DateModifiedDescending
    }

    /// <summary>
    /// Define states for Job Save
    /// </summary>
    public enum SaveResult
    {
        Success,
        Failure,
        /// <summary>
        /// This tells callers that the user has already been informed, so a second error message is
        /// not shown.
        /// </summary>
        FailureAndMessageAlreadyShown,
        // Outcomes the framework's save paths (029) tell apart.
        Cancel,
        PatientIDNotAvailable,
        UserRejectedSubstitution
    }

    public enum ValidityStatus
    {
        /// <summary>
        /// The numeric values do not give severity order, since StrongWarning is 10 and Invalid is
        /// 2. Use CombineStatuses to rank them, not comparisons on the values.
        /// </summary>
        NotValidated = -1,
        Valid = 0,
        ValidityWarning = 1,
        ValidityStrongWarning = 10,
        Invalid = 2,
        DataSourceMismatch,
    }
}
