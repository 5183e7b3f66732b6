using System;
using System.Collections.Generic;

namespace NormeRex.Desktop.Controls.LayoutEditor.UndoRedo
{
    /// <summary>
    /// Implements an undo / redo stack of <see cref="ICommand{TInput}"/> references.
    /// </summary>
    /// <typeparam name="T">
    /// The object type that is updated by the stack of commands.
    /// </typeparam>
    public class UndoRedoStack<T>
    {
        /// <summary>
        /// The undo stack.
        /// </summary>
        private Stack<ICommand<T>> undoStack;

        /// <summary>
        /// The redo stack.
        /// </summary>
        private Stack<ICommand<T>> redoStack;

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoRedoStack{T}"/> class.
        /// </summary>
        public UndoRedoStack()
        {
            UndoStack = new Stack<ICommand<T>>();
            RedoStack = new Stack<ICommand<T>>();
        }

        /// <summary>
        /// Gets or sets the undo stack.
        /// </summary>
        /// <value>
        /// The undo stack.
        /// </value>
        private Stack<ICommand<T>> UndoStack { get => undoStack; set => undoStack = value; }

        /// <summary>
        /// Gets or sets the redo stack.
        /// </summary>
        /// <value>
        /// The redo stack.
        /// </value>
        private Stack<ICommand<T>> RedoStack { get => redoStack; set => redoStack = value; }

        /// <summary>
        /// Returns whether the redo stack contains commands.
        /// </summary>
        public bool CanRedo => RedoStack.Count > 0;

        /// <summary>
        /// Returns whether the undo stack contains commands.
        /// </summary>
        public bool CanUndo => UndoStack.Count > 0;

        /// <summary>
        /// Triggered when the command stack changes.
        /// </summary>
        public event Action StackChanged;

        /// <summary>
        /// Called when the command stack has changed.
        /// </summary>
        private void OnStackChanged()
        {
            this.StackChanged?.Invoke();
        }

        /// <summary>
        /// Triggered when a command is undone or redone.
        /// </summary>
        public event Action<ICommand<T>> UndoRedoExecuted;

        /// <summary>
        /// Called when a command is undone or redone.
        /// </summary>
        /// <param name="command">The run command.</param>
        private void OnUndoRedoExecuted(ICommand<T> command)
        {
            this.UndoRedoExecuted?.Invoke(command);
        }

        /// <summary>
        /// Resets both the undo and redo stacks to an empty state.
        /// </summary>
        public void Reset()
        {
            // Both stacks are emptied without raising StackChanged.
            UndoStack.Clear();
            RedoStack.Clear();
        }

        /// <summary>
        /// Executes the supplied command and clears the redo stack.
        /// </summary>
        /// <param name="editorCommand">The command to execute.</param>
        /// <param name="input">The input to use for executing the command.</param>
        public void Do(ICommand<T> editorCommand, T input)
        {
            // The command runs before it is pushed, so a command whose Do throws is never recorded
            // and the redo stack is kept.
            editorCommand.Do(input);
            UndoStack.Push(editorCommand);
            // A new edit invalidates the redo history, because redo commands assume the layout
            // state they were undone from.
            RedoStack.Clear();
            OnStackChanged();
        }

        /// <summary>
        /// Undoes a previously run command, returning the command that was undone or null if there was nothing to undo.
        /// </summary>
        /// <param name="input">The input to use for undoing the command.</param>
        public ICommand<T> Undo(T input)
        {
            ICommand<T> undidCommand = null;
            if (UndoStack.Count > 0)
            {
                // Commands are undone in reverse order, so each one sees the layout exactly as it
                // left it.
                undidCommand = UndoStack.Pop();
                undidCommand.Undo(input);
                // The undone command moves to the redo stack so Redo can replay it with Do.
                RedoStack.Push(undidCommand);
                OnStackChanged();
                // StackChanged is raised before UndoRedoExecuted, so listeners see updated CanUndo
                // and CanRedo first.
                OnUndoRedoExecuted(undidCommand);
            }

            return undidCommand;
        }

        /// <summary>
        /// Redoes a command, returning the command that was redone or null if there was nothing to redo.
        /// </summary>
        /// <param name="input">The input to use for redoing the command.</param>
        public ICommand<T> Redo(T input)
        {
            if (RedoStack.Count > 0)
            {
                ICommand<T> command = RedoStack.Pop();
                // Redo reuses Do, so any state a command captures in Do is captured again here.
                command.Do(input);
                UndoStack.Push(command);
                OnStackChanged();
                OnUndoRedoExecuted(command);
                return command;
            }

            // Returns null when there is nothing to redo, as Undo does.
            return null;
        }
    }
}
