/*
 * Lets an object run its own undo and redo, each reporting a bool result.
 */
namespace MELTAZA.ELNOREN.Tools.Undo
{    
    public interface IUndoable
    {
        bool Undo();
        bool Redo();
    }
}
