namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Helper class for methods working on the standard enumerations.
    /// </summary>
    public static class StandardEnumerationHelpers
    {
        /// <summary>
        /// Returns the value of the most severe ValidityStatus from the two inputs.
        /// </summary>
        /// <param name="status1"></param>
        /// <param name="status2"></param>
        /// <returns>ValidityStatus</returns>
        public static ValidityStatus CombineStatuses(ValidityStatus status1, ValidityStatus status2)
        {
            // Severity is decided by explicit priority checks, not by the numeric enum values,
            // because ValidityStrongWarning is 10 while Invalid is 2. Two NotValidated inputs, or
            // any values outside the enum, stay NotValidated.
            ValidityStatus combinedStatus = ValidityStatus.NotValidated;
            // Invalid wins over everything, so Invalid combined with Valid gives Invalid.
            if (status1 == ValidityStatus.Invalid || status2 == ValidityStatus.Invalid)
            {
                combinedStatus = ValidityStatus.Invalid;
            }
            else if (status1 == ValidityStatus.ValidityStrongWarning || status2 == ValidityStatus.ValidityStrongWarning)
            {
                combinedStatus = ValidityStatus.ValidityStrongWarning;
            }
            else if (status1 == ValidityStatus.ValidityWarning || status2 == ValidityStatus.ValidityWarning)
            {
                combinedStatus = ValidityStatus.ValidityWarning;
            }
            else if (status1 == ValidityStatus.Valid || status2 == ValidityStatus.Valid)
            {
                // Valid is reached only when neither input carries a warning or Invalid, so Valid
                // combined with NotValidated gives Valid.
                combinedStatus = ValidityStatus.Valid;
            }
            return combinedStatus;
        }
    }
}
