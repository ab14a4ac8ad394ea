namespace MELTAZA.ELNOREN.OBSyncTools
{
    /// <summary>
    /// A value for an @Name of a table's FilterClause.
    /// </summary>
    public class OBSyncParameter
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
