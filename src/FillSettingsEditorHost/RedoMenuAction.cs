/*
 * Exposes a Redo menu entry whose command replays the next step on a shared undo/redo stack
 * against the layout given at construction. The entry keeps its enabled state current by listening
 * to the stack's StackChanged event and re-announcing ActionAvailable, so a bound menu re-reads
 * CanRedo each time the stack reports a change.
 */
using System;
using System.Windows.Media;

using NormeRex.Desktop.Controls.LayoutEditor.UndoRedo;
using NormeRex.Desktop.Controls.LayoutEditor.ViewModels.MenuActions;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Assets;

using Actions = NormeRex.Assets.Actions;

namespace FillSettingsEditorHost
{
    internal class RedoMenuAction : MenuActionViewModelBase
    {
        private readonly UndoRedoStack<NormeRex.Data.Layout.LayoutDetails.Layout> mUndoRedoStack;
        private readonly NormeRex.Data.Layout.LayoutDetails.Layout mLayout;
        private readonly string mStrLabel;
        private readonly string mStrToolTip;
        private readonly ImageSource mImgRedo;

        public RedoMenuAction(UndoRedoStack<NormeRex.Data.Layout.LayoutDetails.Layout> undoRedoStack,
            NormeRex.Data.Layout.LayoutDetails.Layout layout)
        {
            mUndoRedoStack = undoRedoStack;
            mLayout = layout;

            mStrLabel = "Redo";
            mStrToolTip = "Repeat last change";
            mImgRedo = Actions.Redo;

            // Without this subscription, ActionAvailable would only be re-read when the read-only
            // flag changes, so the menu item would go stale after the stack changes.
            UndoRedoStack.StackChanged += new Action(HandleStackChangedEvent);
        }

        private UndoRedoStack<NormeRex.Data.Layout.LayoutDetails.Layout> UndoRedoStack => mUndoRedoStack;
        private NormeRex.Data.Layout.LayoutDetails.Layout Layout => mLayout;
        public override string Label => mStrLabel;
        public override string ToolTip => mStrToolTip;
        public override ImageSource IconSource => mImgRedo;

        /// <summary>
        /// Read-only mode takes precedence: even when there is a step to redo, the item is reported
        /// unavailable.
        /// </summary>
        public override bool ActionAvailable => IsReadOnly ? false : UndoRedoStack.CanRedo;

        private void HandleStackChangedEvent() => RaisePropertyChanged(nameof(ActionAvailable));
        protected override void CommandExecute() => UndoRedoStack.Redo(Layout);
    }
}
