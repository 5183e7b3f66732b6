/*
 * Drives the asynchronous save, refresh, reload and event-execution work of AnalysisViewModel, and
 * holds the small objects that carry captured values into its callbacks. Every state machine here
 * follows the same protocol. Any State other than 0 starts the work. If the awaiter is not done,
 * the machine stores it, sets State to 0 and registers itself with its builder. On resumption it
 * takes the result, sets State to -2 and completes the builder. The closure objects keep a
 * reference to the owning view model, or to a parent closure that holds one, so section changes,
 * SAAM message links and report updates act on that view model.
 */
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.Signatures;
using NormeRex.Scripting.Events;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using NormeRex.Data.Roslyn;
using NormeRex.Data.Xml;

using Task = System.Threading.Tasks.Task;

namespace ImportWizard
{
    internal sealed partial class AnalysisViewModel : ViewModelBase, NormeRex.PlugIns.IObserver<ICustomNames>, IDisposable
    {
        private partial struct SaveChangesStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// Runs SaveDataHub as a separate task through Task.Factory.StartNew and completes the
            /// builder when that task ends. An exception thrown by SaveDataHub reaches
            /// Builder.SetException through GetResult instead of escaping MoveNext.
            /// </summary>
            void IAsyncStateMachine.MoveNext()
            {
                int state = State;
                AnalysisViewModel owner = Owner;
                try
                {
                    TaskAwaiter saveAwaiter;
                    // A State of 0 means the machine is resuming after the awaited task finished;
                    // any other value means this is the first entry.
                    if (state != 0)
                    {
                        saveAwaiter = Task.Factory.StartNew(new Action(owner.SaveDataHub)).GetAwaiter();
                        if (!saveAwaiter.IsCompleted)
                        {
                            // State is set to 0 and the awaiter is copied to a field before
                            // registering. The local awaiter is lost on return, and the resumed
                            // call must take the else branch.
                            State = state = 0;
                            Awaiter = saveAwaiter;
                            // Passing ref this lets the builder hold the struct and call MoveNext
                            // again on that held copy once the task completes.
                            Builder.AwaitUnsafeOnCompleted(ref saveAwaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        saveAwaiter = Awaiter;
                        // Resetting the field drops the machine's reference to the finished task.
                        Awaiter = default(TaskAwaiter);
                        State = state = -1;
                    }

                    // Observes the task: a fault inside SaveDataHub is rethrown here and handled
                    // by the catch below.
                    saveAwaiter.GetResult();
                }
                catch (Exception exception)
                {
                    // -2 marks the machine as finished before the builder reports the fault.
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }

                State = -2;
                Builder.SetResult();
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Uses the same start, suspend and resume protocol as the save machine, but awaits the
        /// task returned by ChangeVersion instead of starting a new one.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct RefreshStateMachine : IAsyncStateMachine
        {
            public int State;
            /// <summary>
            /// AsyncVoidMethodBuilder returns no task. A fault passed to SetException is therefore
            /// raised on the captured synchronization context, or on the thread pool if there is
            /// none, rather than stored for a caller.
            /// </summary>
            public AsyncVoidMethodBuilder Builder;
            public AnalysisViewModel Owner;
            private TaskAwaiter Awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int state = State;
                AnalysisViewModel owner = Owner;
                try
                {
                    TaskAwaiter loadAwaiter;
                    if (state != 0)
                    {
                        loadAwaiter = owner.ChangeVersion().GetAwaiter();
                        if (!loadAwaiter.IsCompleted)
                        {
                            State = state = 0;
                            Awaiter = loadAwaiter;
                            Builder.AwaitUnsafeOnCompleted(ref loadAwaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        loadAwaiter = Awaiter;
                        Awaiter = default(TaskAwaiter);
                        State = state = -1;
                    }

                    loadAwaiter.GetResult();
                }
                catch (Exception exception)
                {
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }

                State = -2;
                Builder.SetResult();
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Holds static delegate slots and one shared readonly Instance. Both of its handler
        /// methods have empty bodies, so delegates bound to them do nothing when invoked.
        /// </summary>
        [Serializable]
        private sealed class DelegateCache
        {
            public static Func<VersionItemViewModel, bool> FilterPredicate;
            public static Action<int, int> IntPairAction;
            public static Action<int> IntAction;
            public static readonly DelegateCache Instance = new DelegateCache();

            internal void OnPairChanged(int first, int second)
            {
            }

            internal void OnValueChanged(int value)
            {
            }
        }

        private sealed class AutoPrintClosure
        {
            public bool AutoPrint;

            /// <summary>
            /// Sets the Specified flag together with the value. After the call,
            /// target.autoPrintSpecified is true and target.autoPrint equals the captured
            /// AutoPrint, including when that is false.
            /// </summary>
            internal void ApplyAutoPrint(assay target)
            {
                target.autoPrintSpecified = true;
                target.autoPrint = AutoPrint;
            }
        }

        private sealed class SelectedSectionClosure
        {
            public AnalysisViewModel Owner;
            public AssaySectionViewModel PreviousSection;
            public AssaySectionViewModel NewSection;

            /// <summary>
            /// The section is switched before the notifications are raised, so handlers of
            /// SelectedSection and SelectedSectionIndex read the new section. The save request is
            /// raised last, after both notifications.
            /// </summary>
            internal void ApplySectionChange()
            {
                Owner.SwitchActiveSection(PreviousSection, NewSection);
                Owner.RaisePropertyChanged("SelectedSection");
                Owner.RaisePropertyChanged("SelectedSectionIndex");
                Owner.RaiseSaveRequested();
            }
        }

        private sealed class SaamMessageClosure
        {
            public AnalysisViewModel Owner;
            public NormeRex.PlugIns.Saam.PluginSaamMessageInfo PluginMessage;

            /// <summary>
            /// Refreshes the plate layout, opens the error log view, then removes the captured
            /// message from SaamProvider.
            /// </summary>
            internal void OnSaamError(string link)
            {
                Owner.RaisePlateLayoutChanged();
                Owner.AnalysisLogsPanelViewModel.ShowErrorLogs();
                Owner.SaamProvider.Remove(PluginMessage.MessageInfo);
            }
        }

        /// <summary>
        /// A child closure that reaches its parent's Owner and PluginMessage through Parent. Link
        /// handlers for one message therefore share the same view model and message instance.
        /// </summary>
        private sealed class ContextHelpClosure
        {
            public string HelpTopic;
            public SaamMessageClosure Parent;

            internal void ShowHelpAndRemove(string link)
            {
                // Shows the help topic over the current active window, then removes the parent's
                // message from SaamProvider, as the error handler does.
                Parent.Owner.ContextHelp.ShowTopic(HelpTopic, ActiveWindowHolder.ActiveWindow);
                Parent.Owner.SaamProvider.Remove(
                    Parent.PluginMessage.MessageInfo);
            }
        }

        private sealed class SettingUpdateClosure
        {
            public int ParameterValue;
            public string ParameterName;
            public SaamMessageClosure Parent;

            internal void ApplySetting(string link)
            {
                // Forwards the captured value and name to ShowTransformProperty. Unlike the other
                // two link handlers, it does not remove the message from SaamProvider.
                Parent.Owner.ShowTransformProperty(ParameterValue, ParameterName);
            }
        }

        private sealed class ImportTargetFilter
        {
            public string TargetName;

            /// <summary>
            /// Serves as a predicate that is true for a target whose ImportTargetName matches
            /// TargetName according to Shared.StringEquality.AreEqual.
            /// </summary>
            internal bool MatchesTarget(NormeRex.Desktop.DataImport.IImportTarget target)
            {
                return Shared.StringEquality.AreEqual(target.ImportTargetName, TargetName);
            }
        }

        private sealed class ReportUpdatedClosure
        {
            public AnalysisViewModel Owner;
            public AnalysisReportUpdatedEventArgs UpdateArgs;

            /// <summary>
            /// Updates the template file first. The report is then reloaded from the new path when
            /// one is given; a ReportFilePath that is null or "" takes the DetachResultsSection
            /// branch instead. Versions and signature state are refreshed afterwards in both cases.
            /// </summary>
            internal void ApplyReportUpdate()
            {
                Owner.Package.UpdateReportTemplateFile();
                if (!string.IsNullOrEmpty(UpdateArgs.ReportFilePath))
                    Owner.LoadReport(
                        UpdateArgs.ReportFilePath, UpdateArgs.ReportSideFilePaths);
                else
                    Owner.DetachResultsSection();
                Owner.RefreshVersions(false);
                Owner.RefreshSignatureState();
            }
        }

        private sealed class EventExecutionClosure
        {
            public IEventScriptingExecutor Executor;
            public EventType EventKind;
            /// <summary>
            /// Caches the delegate for Execute. It is filled on the first ExecuteAsync run and
            /// reused by later runs on the same closure.
            /// </summary>
            public Func<EventExecutionResults> ExecuteDelegate;

            [AsyncStateMachine(typeof(ExecuteStateMachine))]
            internal Task ExecuteAsync()
            {
                var stateMachine = new ExecuteStateMachine();
                stateMachine.Builder = AsyncTaskMethodBuilder.Create();
                stateMachine.Owner = this;
                // -1 makes the first MoveNext take the start branch.
                stateMachine.State = -1;
                stateMachine.Builder.Start(ref stateMachine);
                return stateMachine.Builder.Task;
            }

            internal EventExecutionResults Execute()
            {
                return Executor.Execute(EventKind);
            }

            [StructLayout(LayoutKind.Auto)]
            private struct ExecuteStateMachine : IAsyncStateMachine
            {
                public int State;
                public AsyncTaskMethodBuilder Builder;
                public EventExecutionClosure Owner;
                private TaskAwaiter<EventExecutionResults> Awaiter;

                void IAsyncStateMachine.MoveNext()
                {
                    int state = State;
                    EventExecutionClosure owner = Owner;
                    try
                    {
                        TaskAwaiter<EventExecutionResults> executeAwaiter;
                        if (state != 0)
                        {
                            // Stores the Execute delegate on the closure the first time, so later
                            // runs reuse it instead of creating a new one.
                            executeAwaiter = Task.Factory.StartNew(owner.ExecuteDelegate ?? (owner.ExecuteDelegate = owner.Execute)).GetAwaiter();
                            if (!executeAwaiter.IsCompleted)
                            {
                                State = state = 0;
                                Awaiter = executeAwaiter;
                                Builder.AwaitUnsafeOnCompleted(ref executeAwaiter, ref this);
                                return;
                            }
                        }
                        else
                        {
                            executeAwaiter = Awaiter;
                            Awaiter = default(TaskAwaiter<EventExecutionResults>);
                            State = state = -1;
                        }

                        // The EventExecutionResults value is discarded; the returned Task carries
                        // only completion or the executor's exception.
                        executeAwaiter.GetResult();
                    }
                    catch (Exception exception)
                    {
                        State = -2;
                        Builder.SetException(exception);
                        return;
                    }

                    State = -2;
                    Builder.SetResult();
                }

                [DebuggerHidden]
                void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                {
                    Builder.SetStateMachine(stateMachine);
                }
            }
        }

        private sealed class ResultsContext
        {
            public AnalysisViewModel Owner;
            public string DestinationPath;
            /// <summary>
            /// Caches the delegate for SaveResults, filled by the first run of SaveResultsAsync.
            /// </summary>
            public Func<bool> SaveDelegate;

            [AsyncStateMachine(typeof(SaveResultsStateMachine))]
            internal Task SaveResultsAsync()
            {
                var stateMachine = new SaveResultsStateMachine();
                stateMachine.Builder = AsyncTaskMethodBuilder.Create();
                stateMachine.Owner = this;
                stateMachine.State = -1;
                stateMachine.Builder.Start(ref stateMachine);
                return stateMachine.Builder.Task;
            }

            internal bool SaveResults()
            {
                // Always passes false as the second argument. The bool that SaveResultsAs returns
                // is dropped by the state machine, so SaveResultsAsync reports only completion or
                // a fault.
                return Owner.DataHub.SaveResultsAs(DestinationPath, false);
            }

            [StructLayout(LayoutKind.Auto)]
            private struct SaveResultsStateMachine : IAsyncStateMachine
            {
                public int State;
                public AsyncTaskMethodBuilder Builder;
                public ResultsContext Owner;
                private TaskAwaiter<bool> Awaiter;

                void IAsyncStateMachine.MoveNext()
                {
                    int state = State;
                    ResultsContext owner = Owner;
                    try
                    {
                        TaskAwaiter<bool> saveAwaiter;
                        if (state != 0)
                        {
                            saveAwaiter = Task.Factory.StartNew(owner.SaveDelegate ?? (owner.SaveDelegate = owner.SaveResults)).GetAwaiter();
                            if (!saveAwaiter.IsCompleted)
                            {
                                State = state = 0;
                                Awaiter = saveAwaiter;
                                Builder.AwaitUnsafeOnCompleted(ref saveAwaiter, ref this);
                                return;
                            }
                        }
                        else
                        {
                            saveAwaiter = Awaiter;
                            Awaiter = default(TaskAwaiter<bool>);
                            State = state = -1;
                        }

                        saveAwaiter.GetResult();
                    }
                    catch (Exception exception)
                    {
                        State = -2;
                        Builder.SetException(exception);
                        return;
                    }

                    State = -2;
                    Builder.SetResult();
                }

                [DebuggerHidden]
                void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                {
                    Builder.SetStateMachine(stateMachine);
                }
            }
        }

        private sealed class SaveContext
        {
            public AnalysisViewModel Owner;
            public string DestinationPath;

            /// <summary>
            /// Returns DataHub's result for the captured path unchanged, with no added handling.
            /// </summary>
            internal string SaveProtocol()
            {
                return Owner.DataHub.SaveProtocolAs(DestinationPath);
            }
        }

        private sealed class ExportContext
        {
            public AnalysisViewModel Owner;
            public string DestinationPath;

            internal string ExportProtocol()
            {
                return Owner.DataHub.ExportProtocolTo(DestinationPath);
            }
        }

        /// <summary>
        /// Awaits a progress handle from ProgressNotification, then reloads the selected version's
        /// report, or detaches the results section when the version has no report path. The handle
        /// is disposed once this work is done.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct ReloadStateMachine : IAsyncStateMachine
        {
            public int State;
            public AsyncTaskMethodBuilder Builder;
            public AnalysisViewModel Owner;
            private TaskAwaiter<IDisposable> Awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int state = State;
                AnalysisViewModel owner = Owner;
                try
                {
                    IDisposable progress;
                    TaskAwaiter<IDisposable> progressAwaiter;
                    if (state != 0)
                    {
                        // RunAsync(false) yields an IDisposable progress handle; the reload starts
                        // only after the handle has been obtained.
                        progressAwaiter = owner.ProgressNotification.RunAsync(false).GetAwaiter();
                        if (!progressAwaiter.IsCompleted)
                        {
                            State = state = 0;
                            Awaiter = progressAwaiter;
                            Builder.AwaitUnsafeOnCompleted(ref progressAwaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        progressAwaiter = Awaiter;
                        Awaiter = default(TaskAwaiter<IDisposable>);
                        State = state = -1;
                    }

                    progress = progressAwaiter.GetResult();
                    try
                    {
                        // selectedVersion is read when the machine reaches this point, not when it
                        // was started. An exception thrown here, for example by LoadReport, runs
                        // the finally block first and is then stored on the task.
                        if (!string.IsNullOrEmpty(owner.selectedVersion.Version.ReportFilePath))
                            owner.LoadReport(
                                owner.selectedVersion.Version.ReportFilePath,
                                owner.selectedVersion.Version.ReportSideFilePaths);
                        else
                            owner.DetachResultsSection();
                    }
                    finally
                    {
                        // The handle is disposed only when the machine is not suspending. After a
                        // resumption, state has been reset to -1, so the progress notification
                        // ends whether loading succeeded or threw. The null check covers RunAsync
                        // producing no handle.
                        if (state < 0 && progress != null)
                        {
                            progress.Dispose();
                        }
                    }
                }
                catch (Exception exception)
                {
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }

                State = -2;
                Builder.SetResult();
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }

        [StructLayout(LayoutKind.Auto)]
        private partial struct ConfirmNewResultsState
        {
            public int State;
            /// <summary>
            /// A bool builder, so the method this machine backs yields a Task&lt;bool&gt;.
            /// </summary>
            public AsyncTaskMethodBuilder<bool> Builder;
            public AnalysisViewModel Owner;
            public AuthoredOperation AuthoredOperation;
            /// <summary>
            /// Private fields keep values that must survive suspension, because locals are lost
            /// whenever MoveNext returns early.
            /// </summary>
            private NotificationKind Notification;
            private TaskAwaiter<bool> Awaiter;
        }
    }
}
