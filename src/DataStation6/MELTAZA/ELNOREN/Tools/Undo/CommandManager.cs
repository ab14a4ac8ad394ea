/*
 * Runs commands and tracks them on two stacks: history holds undoable commands already done,
 * future holds those undone. Running a recordable command raises UndoableCommandExecuted, pushes
 * it on history and empties future, so redo is only possible until the next new command. Undo pops
 * history, reverses the command and pushes it on future. Redo pops future, runs Execute again and
 * pushes it back on history.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Tools.Undo
{
    public class CommandManager
    {
        private event EventHandler UndoableCommandExecutedEve;
        public event EventHandler UndoableCommandExecuted
        {
            add { lock (this) UndoableCommandExecutedEve += value; }
            remove { lock (this) UndoableCommandExecutedEve -= value; }
        }

        private Stack commandFuture;
        private Stack commandHistory;
        private bool undoing;

        public CommandManager()
        {
            undoing = false;

            commandFuture = new Stack();
            commandHistory = new Stack();
        }

        public void ExecuteCommand(Command cmd)
        {
            cmd.Execute();
            // Commands that are not undoable, or have AllowUndo false, are still executed but
            // never recorded, so undo skips over them.
            if (cmd is UndoableCommand)
            {
                if (((UndoableCommand)cmd).AllowUndo)
                {
                    // Handlers run before the command is pushed, so during the event the history
                    // does not yet contain it.
                    OnUndoableCommandExecution();
                    commandHistory.Push(cmd);
                    commandFuture.Clear();
                }
            }
        }

        public void OnUndoableCommandExecution()
        {
            if (UndoableCommandExecutedEve != null) UndoableCommandExecutedEve(this, new EventArgs());
        }
        
        public bool Undo()
        {
            // Undoing reads true for the whole of cmd.Undo(), and the finally block resets it even
            // when Undo throws.
            undoing = true;
            try
            {
                if (commandHistory.Count > 0)
                {
                    UndoableCommand cmd = (UndoableCommand)commandHistory.Pop();
                    cmd.Undo();
                    commandFuture.Push(cmd);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                undoing = false;
            }
            // Returns true even when history is empty and nothing was undone.
            return true;
        }

        public bool Redo()
        {
            if (commandFuture.Count > 0)
            {
                UndoableCommand cmd = (UndoableCommand)commandFuture.Pop();
                cmd.Execute();
                // Unlike ExecuteCommand, redo neither raises the event nor clears future, so
                // several undone steps can be redone in turn.
                commandHistory.Push(cmd);
            }
            return true;
        }

        public bool Undoing
        {
            get { return undoing; }
        }

        public void Clear()
        {
            commandHistory.Clear();
            commandFuture.Clear();
        }
    }
}
