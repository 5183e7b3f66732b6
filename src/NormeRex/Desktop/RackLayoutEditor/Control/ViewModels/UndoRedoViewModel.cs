/*
 * Linear undo history of editor actions. _stateIndex points at the last applied action, and slot 0
 * holds null, so index 0 means nothing is left to undo. Undo and Redo do not check bounds, so
 * callers should test CanUndo or CanRedo first.
 */
using System;
using System.Collections.Generic;
using NormeRex.Desktop.RackLayoutEditor.Control.UndoRedo;

namespace NormeRex.Desktop.RackLayoutEditor.Control.ViewModels
{
    internal sealed class UndoRedoViewModel
    {
        #region Fields

        /// <summary>
        /// Slot 0 is always the null placeholder; real actions start at index 1.
        /// </summary>
        private readonly List<IEditorAction> _actions;

        private int _stateIndex;

        #endregion

        #region Properties

        public bool CanRedo
        {
            get { return _stateIndex + 1 < (_actions.Count); }
        }

        public bool CanUndo
        {
            get { return _stateIndex > 0; }
        }

        #endregion

        #region Constructors

        public UndoRedoViewModel()
        {
            // Null placeholder so that CanUndo reports false until an action is added.
            _actions = new List<IEditorAction>{null};
            _stateIndex = 0;
        }

        #endregion

        #region Methods

        public void DoAction(IEditorAction action)
        {
            //Clean up Actions when a new action is added and you are not at the end
            for (int actionIndex = _actions.Count - 1; actionIndex > _stateIndex; actionIndex --)
            {
                // Drops the redo tail: with 5 entries and _stateIndex 2, entries 4 and 3 go before
                // the new action lands at 3.
                _actions.RemoveAt(actionIndex);
            }

            _actions.Add(action);

            _stateIndex = _actions.Count - 1;
        }

        public string Redo(string xmlSource)
        {
            // Pre-increment steps to the next action and then reapplies it.
            return _actions[++_stateIndex].Redo(xmlSource);
        }

        public string Undo(string xmlSource)
        {
            // Post-decrement undoes the current action and then steps back one.
            return _actions[_stateIndex--].Undo(xmlSource);
        }

        public void Reset()
        {
            // Restores the placeholder-only state that the constructor sets up.
            _actions.Clear();
            _actions.Add(null);
            _stateIndex = 0;
        }

        #endregion
    }
}
