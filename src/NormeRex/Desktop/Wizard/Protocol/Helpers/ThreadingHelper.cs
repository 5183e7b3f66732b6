/*
 * Builds wizard step view models on the UI dispatcher thread, whichever thread calls it, and hands
 * the finished instance back to the caller.
 */
using NormeRex.Desktop.Wizard.Protocol;
using System;
using NormeRex.Desktop.Dialogs;

namespace NormeRex.Desktop.Wizard.Protocol.Helpers
{
    public static class ThreadingHelper
    {
        public static T CreateWizardStepInUIThread<T>(params object[] ctorParams) where T : WizardStepViewModelBase
        {
            // Invoke blocks the caller until construction finishes; Activator chooses the public
            // constructor whose parameters match the runtime types of ctorParams.
            return GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(new Func<T>(()=> (T)Activator.CreateInstance(typeof(T), ctorParams)));
        }
    }
}
