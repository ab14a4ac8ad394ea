namespace MELTAZA.ELNOREN.OBSyncTools
{
    /// <summary>
    /// A column of a synced table. The primary key names a row on both sides; the rowversion column
    /// tells which rows changed since the last sync and is never copied.
    /// </summary>
    public class OBSyncColumn
    {
        public string Name { get; set; }

        public string DataType { get; set; }

        public bool IsPrimaryKey { get; set; }
    }
}
