/*
 * Event data for a change in flagged positions, carrying one read-only flag, fixed at
 * construction, that tells handlers whether to force the flag view clear.
 */
using System;

namespace NormeRex.Desktop.Analysis.Core
{
    public class FlaggedPositionsChangedEventArgs : EventArgs
    {
        private readonly bool forceClearFlagView;

        public FlaggedPositionsChangedEventArgs(bool forceClearFlagView)
        {
            this.forceClearFlagView = forceClearFlagView;
        }

        public bool ForceClearFlagView
        {
            get { return this.forceClearFlagView; }
        }
    }
}
