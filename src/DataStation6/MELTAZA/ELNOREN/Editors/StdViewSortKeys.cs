namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// The keys for sorting items into groups
    /// </summary>
    internal enum StdViewSortKeys : int
    {
        /// <summary>
        /// The companies
        /// </summary>
        GroupsSort = 0,

        /// <summary>
        /// The patients
        /// </summary>
        PatientsSort = 1,

        /// <summary>
        /// The devices
        /// </summary>
        DevicesSort = 2
    }
}
