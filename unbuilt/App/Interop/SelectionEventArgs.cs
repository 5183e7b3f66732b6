/*
 * Event data carrying a FillOptions set and a selection-mode flag, both fixed by the constructor
 * and exposed read-only.
 */
using System;

namespace App.Interop
{
    internal class SelectionEventArgs : EventArgs
    {
        private readonly FillOptions _Settings;
        private readonly bool _IsSelectionMode;

        /// <summary>
        /// The parameters share the field names, so this. selects the fields.
        /// </summary>
        public SelectionEventArgs(FillOptions _Settings, bool _IsSelectionMode)
        {
            this._Settings = _Settings;
            this._IsSelectionMode = _IsSelectionMode;
        }

        public FillOptions Settings
        {
            get
            {
                return _Settings;
            }
        }

        public bool IsSelectionMode
        {
            get
            {
                return _IsSelectionMode;
            }
        }
    }
}
