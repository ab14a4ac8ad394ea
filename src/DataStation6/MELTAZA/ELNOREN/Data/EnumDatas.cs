namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Order fixes the underlying integers; reordering or inserting members changes the numeric
    /// value of any stored type.
    /// </summary>
    public enum DSFileType
    {
        BDXFile,
        OBXFile,
        OBDFile,
        BD4File,
        BDXFileV2,
        OBXFileV2,
        BD5File,
        BD4XFile,
        DS6XFile,
        DS6XFilePlain,
        CSVFile,
        OBD6File,
        DS5DB,
        unknown,
        // What an import from the home screen brought: data, or an order file (.obd).
        Legacy,
        Order
    }

    /// <summary>
    /// notKnown is first, so an uninitialised value reads as notKnown.
    /// </summary>
    public enum PatientGender
    {
        notKnown,
        female,
        male
    }


}
