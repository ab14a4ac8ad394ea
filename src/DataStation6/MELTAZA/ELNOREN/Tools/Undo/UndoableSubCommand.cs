/*
 * Wraps an IUndoable so a CommandManager can record it. Execute does nothing, so a redo has no
 * effect, while Undo forwards to the wrapped object and ignores its result.
 */
namespace MELTAZA.ELNOREN.Tools.Undo
{
    public class UndoableSubCommand : UndoableCommand
    {
        IUndoable undoableObject;

        public UndoableSubCommand(IUndoable undoableObject)
        {
            this.undoableObject = undoableObject;
        }

        public override void Execute()
        {
        }

        public override void Undo()
        {
            undoableObject.Undo();
        }
    }
}
