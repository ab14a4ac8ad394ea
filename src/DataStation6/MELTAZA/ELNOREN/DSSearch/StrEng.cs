namespace MELTAZA.ELNOREN.DSSearch
{
    /// <summary>
    /// Text IDs (in the translation database) of the search labels and column headers; their
    /// English text is the default each caller gives.
    /// </summary>
    public enum OBDynamicStrings
    {
        Patient = 6100,
        PatientAddress,
        PatientId,
        Lastname,
        Firstname,
        Company,
        Device,
        Job,
        Notecontent,
        NoteCategory,
        SignedBy
    }

    /// <summary>Text IDs of the shared labels, and the edition IDs.</summary>
    public enum StrEng
    {
        Lbl_Company = 6120,
        Lbl_JobType,
        Lable_DeviceCode,
        Lable_ProductionID,
        System_GermanMarket = 6130
    }

    /// <summary>Text IDs of the field labels shared with the job details.</summary>
    public enum Translation
    {
        BGE_ID = 6140,
        BA_Patient
    }
}
