/*
 * Event data carrying the ExportTarget mode, fixed at construction.
 */
using System;

namespace ImportWizard
{
    internal class ModeChangedEventArgs : EventArgs
    {
        public ModeChangedEventArgs(ExportTarget mode)
        {
            Mode = mode;
        }

        public ExportTarget Mode { get; private set; }
    }
}
