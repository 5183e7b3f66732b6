using System.Collections.Generic;
using static NormeRex.Data.Layout.LayoutDetails;

namespace App.Interop
{
	/// <summary>
	/// Class to set user defined actions to undo
	/// </summary>
	internal class LayoutHistory
	{
		#region Private fields

		/// <summary>
		/// Private field to set undo list
		/// </summary>
		private readonly List<IContainer> undoList;

		/// <summary>
		/// Index field to track the current position in the undo list
		/// </summary>
		private int index;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor to initialize undo list with default values
		/// </summary>
		public LayoutHistory()
		{
			// Slot 0 holds a null sentinel for the state before any change, so index 0 means
			// nothing to undo.
			this.undoList = new List<IContainer> { null };
			this.index = 0;
		}

		#endregion

        #region Public event actions

        /// <summary>
        /// Method to add list to the given index
        /// </summary>
        /// <param name="listToAdd">List to add to undo container</param>
        public void Push(IContainer listToAdd)
        {
            // Pushing after an undo discards every entry beyond the current index, so the redo
            // branch is lost.
            for (int ii = undoList.Count - 1; ii > index; ii--)
            {
                undoList.RemoveAt(ii);
            }

            undoList.Add(listToAdd);
            // The index always points at the newest entry after a push.
            index = undoList.Count - 1;
        }

        /// <summary>
        /// Method to undo given layout modification
        /// </summary>
        /// <param name="layout">Layout to modify</param>
        /// <returns>Undone modified layout</returns>
        public IContainer Undo(Layout layout)
        {
            // Callers must check CanUndo first; at index 0 this would call into the null sentinel.
            // The entry is detached before the index moves back.
            undoList[this.index--].DetachLayout(layout);
            // Returns the entry just undone, which sits one above the new index.
            return undoList[this.index + 1];
        }

        /// <summary>
        /// Method to redo in layout modification
        /// </summary>
        /// <param name="layout">Layout to modify</param>
        /// <returns>Redone modified layout</returns>
        public IContainer Redo(Layout layout)
        {
            // Callers must check CanRedo first; the index moves forward before the entry is
            // reattached.
            this.undoList[++index].AttachLayout(layout);
            return undoList[this.index];
        }

        /// <summary>
        /// Method to empty undo container
        /// </summary>
        public void Reset()
        {
            // Restores the same single null sentinel the constructor creates.
            this.undoList.Clear();
            this.undoList.Add(null);
            index = 0;
        }
        #endregion

        #region Public properties

        /// <summary>
		/// Property to get if shere are any actions to be redo
		/// </summary>
		public bool CanRedo
		{
			// True while entries exist past the current index, that is, after at least one undo.
			get { return this.index + 1 < this.undoList.Count; }
		}

		/// <summary>
		/// Property to get if shere are any actions to be undo
		/// </summary>
		public bool CanUndo
		{
			// Index 0 is the sentinel, so only positions above it can be undone.
			get { return this.index > 0; }
		}

		#endregion
	}
}
