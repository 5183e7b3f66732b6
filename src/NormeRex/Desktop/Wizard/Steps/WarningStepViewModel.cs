/*
 * Wizard step that shows a warning message with Back and Next enabled. Init supplies the message
 * and a factory that is called only when the user moves next, so the following step is created at
 * that point and not before.
 */
using System;
using NormeRex.PlugIns;
using NormeRex.Desktop.Dialogs;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class WarningStepViewModel : WizardStepViewModelBase, IWarningStep
    {
        #region Constructors

        public WarningStepViewModel(IDependencyContainer container)
            : base(container)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
        }

        #endregion Constructors

        #region Private Properties

        private Func<IWizardStep> NextStepFunc { get; set; }

        public RichTextMessage WarningMessage { get; private set; }

        #endregion Private Properties

        #region Public Methods


        public void Init(RichTextMessage warningMessage, Func<IWizardStep> nextStepFunc)
        {
            WarningMessage = warningMessage;
            NextStepFunc = nextStepFunc;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// NextStepFunc is set only by Init, so Init must have been called before Next is used.
        /// </summary>
        protected override void DoMoveNext()
        {
            RaiseNavigatingTo(NextStepFunc());
        }

        #endregion Private Methods
    }
}
