namespace MELTAZA.ZalmeZa
{
    /// <summary>Text ids of the GARMENIX editors that are named rather than numbered in the code.</summary>
    public static class StringID
    {
        /// <summary>The left side option of the archive dialogs (ArchiveEx "optLeft").</summary>
        public const long MELTAZA_FAPI_UIMyoBoy4GARMENIX_Amputation_Side__Left = 2020;
        /// <summary>The right side option of the archive dialogs (ArchiveEx "optRight").</summary>
        public const long MELTAZA_FAPI_UIMyoBoy4GARMENIX_Amputation_Side__Right = 2021;
    }
}
