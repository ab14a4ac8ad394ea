/*
 * Undoable command with a prevText field, whose Execute and Undo have empty bodies.
 */
namespace MELTAZA.ELNOREN.Tools.Undo
{
    public class TextBoxValidateCommand : UndoableCommand
    {
        string prevText;
        public override void Execute()
        {
        }

        public override void Undo()
        {
        }
    }
}
