namespace MELTAZA.ELNOREN.Applications
{
    public enum SoftwareEdition
    {
        /// <summary>
        /// Zero is the default value of an unassigned field of this enum, so unset values read as
        /// Invalid.
        /// </summary>
        Invalid =0,
        Standard =1,
        Professional =2,
        Production =3,
        // The About plugins (059) name the three Data Station editions this way.
        GTP = Standard,
        GTPBasePlatform = Professional,
        GTPProfessional = Production
    }

}
