/*
 * Base types for commands: every command can execute, and undoable ones add Undo plus an AllowUndo
 * flag defaulting to true.
 */
namespace MELTAZA.ELNOREN.Tools.Undo
{
    public abstract class Command
    {
        public abstract void Execute();
    }

    public abstract class UndoableCommand : Command
    {
        private bool allowUndo = true;    
        public bool AllowUndo
        {
            get { return allowUndo; }
            set { allowUndo = value; }
        }

        public abstract void Undo();       
    }
}
