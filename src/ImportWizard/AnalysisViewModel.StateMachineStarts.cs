using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using NormeRex.Desktop.Analysis.Helpers;

namespace ImportWizard
{
    /// <summary>
    /// The starts of the view model's state machines (declared in AnalysisViewModel.StateMachinesAndClosures.cs; the
    /// fields of SaveChangesStateMachine stand here), and what the main window asks of it.
    /// </summary>
    internal sealed partial class AnalysisViewModel : ViewModelBase, NormeRex.PlugIns.IObserver<ICustomNames>, IDisposable
    {
        /// <summary>
        /// The results' commands (export report/data) are offered only while results are shown.
        /// </summary>
        public bool IsResultsContextVisible => Mode == ExportTarget.Results;

        /// <summary>
        /// Calculates the protocol (the Calculate link of the recalculation notice, the calculate
        /// choice of the save and export prompts); true when new results were calculated.
        /// </summary>
        internal Task<bool> CheckProtocolAsync()
        {
            return Calculate();
        }

        /// <summary>
        /// The first stage of a shutdown: the close event's script runs before the main window
        /// saves (when asked) and closes.
        /// </summary>
        internal Task PrepareAnalysisAsync()
        {
            return ExecuteCloseEventAsync();
        }

        /// <summary>
        /// Saves the data hub off the calling thread (SaveChangesStateMachine).
        /// </summary>
        [AsyncStateMachine(typeof(SaveChangesStateMachine))]
        private Task SaveChangesAsync()
        {
            var stateMachine = new SaveChangesStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Changes to the version selected (RefreshStateMachine); ScheduleRefresh runs it on the UI
        /// thread.
        /// </summary>
        [AsyncStateMachine(typeof(RefreshStateMachine))]
        private void RefreshAsync()
        {
            var stateMachine = new RefreshStateMachine();
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        /// <summary>
        /// Loads the selected version's report, or detaches the results section when it has none
        /// (ReloadStateMachine).
        /// </summary>
        [AsyncStateMachine(typeof(ReloadStateMachine))]
        private Task ReloadAsync()
        {
            var stateMachine = new ReloadStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        private partial struct SaveChangesStateMachine
        {
            public int State;
            public AsyncTaskMethodBuilder Builder;
            public AnalysisViewModel Owner;
            private TaskAwaiter Awaiter;
        }
    }
}
