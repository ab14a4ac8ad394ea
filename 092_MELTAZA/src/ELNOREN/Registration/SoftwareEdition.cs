namespace MELTAZA.ELNOREN.Registration
{
    public enum SoftwareEdition
    {
        /// <summary>
        /// Zero is the default value of an unassigned field of this enum, so unset values read as
        /// unknown.
        /// </summary>
        unknown =0,
        standard =1,
        professional =2,
        production =3
    }

}
