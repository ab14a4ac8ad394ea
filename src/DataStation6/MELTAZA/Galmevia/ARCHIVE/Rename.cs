/*
 * Delegate type taking a sender, an old name and a new name, and returning a bool.
 */
namespace MELTAZA.Galmevia.ARCHIVE
{
    public delegate bool Rename(object sender, string oldname, string newname);
}
