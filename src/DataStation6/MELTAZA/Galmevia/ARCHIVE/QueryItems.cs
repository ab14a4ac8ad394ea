/*
 * Delegate type taking the dialog and a file name.
 */
#region Using directives


#endregion

namespace MELTAZA.Galmevia.ARCHIVE
{
    public delegate void QueryItems(FileDialog sender, string FileName);
}
