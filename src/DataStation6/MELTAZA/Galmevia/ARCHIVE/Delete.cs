/*
 * Delegate type for a delete notification that carries the sender and a name.
 */
namespace MELTAZA.Galmevia.ARCHIVE
{
    public delegate void Delete(object sender, string name);
}
