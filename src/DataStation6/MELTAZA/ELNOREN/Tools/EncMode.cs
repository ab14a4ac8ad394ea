namespace MELTAZA.ELNOREN.Tools
{
    #region EncMode
    public enum EncMode
    {
        /// <summary>
        /// The values are fixed at 0 and 1 and may be stored or passed as ints.
        /// </summary>
        Internal = 0,	// using internal pwd (in source code)
        External = 1	// using external pwd (not in source code)
    }
   #endregion
}
