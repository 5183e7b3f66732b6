/*
 * Carries the nullable outcome a closing wizard reports; the wizard passes false when backing out
 * past its first step.
 */
using System;

namespace NormeRex.Desktop.Dialogs
{
    public class WizardClosingEventArgs : EventArgs
    {
        public WizardClosingEventArgs(bool? isSuccess)
        {
            _isSuccess = isSuccess;
        }


        public bool? IsSuccess
        {
            get { return _isSuccess; }
        }


        // PRIVATE
        private readonly bool? _isSuccess;
    }
}
