/*
 * Wraps the outcome of event script runs, shows advice messages and buffers flag changes.
 * AdviceMessageManager passes text to an ISaamProvider. EventExecutionResults pairs a global and a
 * local EventExecutionResult with license and permission flags, and both classes are built only
 * through their factory methods because their constructors are private. FlagTransaction copies the
 * flags of an IFlagging source when it is built, edits that copy in memory, and writes it back
 * only in Commit. EventScriptingExecutor ties a manager to one parameter object, so callers name
 * only the event type when they run it.
 */
namespace AppSupport
{
    internal static class BuildInfo
    {
        public static readonly System.DateTime BuildDate = new global::System.DateTime(2024, 06, 27);
    }
    internal class AssemblyInfoAttribute : global::System.Attribute
    {
        /// <summary>
        /// The constructor discards its string argument, so the attribute holds no data.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
namespace NormeRex.Scripting.Events
{
    using AppSupport;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Expressions;
    using NormeRex.PlugIns.ImportMethod;
    using NormeRex.PlugIns.Licensing;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Saam;
    using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
    using NormeRex.PlugIns.Scripts;
    using NormeRex.Scripting;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    public class AdviceMessageManager : MarshalByRefObject, IAdviceMessageManager
    {
        private readonly ISaamProvider saamProvider;
        public AdviceMessageManager(ISaamProvider saamProvider)
        {
            this.saamProvider = saamProvider;
        }
        public void Show(string message, SaamMessageType messageType)
        {
            // Each call makes a new Guid, so every message gets its own identifier. When no
            // provider was given, the null-conditional call makes this do nothing. An empty
            // LinkAction array is passed, so the message carries no link actions.
            saamProvider?.Display(Guid.NewGuid(), messageType, true, false, message, new LinkAction[0]);
        }
    }
    public class EventExecutionResults
    {
        private readonly EventExecutionResult globalExecutionResult;
        private readonly EventExecutionResult localExecutionResult;
        private readonly bool isLicenseValid;
        private readonly bool isOperationForbidden;
        private EventExecutionResults(EventExecutionResult globalResult, EventExecutionResult localResult, bool isLicenseValid, bool isOperationForbidden)
        {
            globalExecutionResult = globalResult;
            localExecutionResult = localResult;
            this.isLicenseValid = isLicenseValid;
            this.isOperationForbidden = isOperationForbidden;
        }
        /// <summary>
        /// Both results carry the license message. This is the only factory that sets
        /// IsLicenseValid to false.
        /// </summary>
        internal static EventExecutionResults ForEventLicenseRestriction() => new EventExecutionResults(EventExecutionResult.FromError(EventExecutionResult.EventLicenseMessage), EventExecutionResult.FromError(EventExecutionResult.EventLicenseMessage), isLicenseValid: false, isOperationForbidden: false);
        /// <summary>
        /// The license is reported valid here, and only the permission flag marks the failure, so
        /// callers can tell the two error cases apart.
        /// </summary>
        internal static EventExecutionResults ForReportPermissionDenied() => new EventExecutionResults(EventExecutionResult.FromError(EventExecutionResult.ReportPermissionMessage), EventExecutionResult.FromError(EventExecutionResult.ReportPermissionMessage), isLicenseValid: true, isOperationForbidden: true);
        /// <summary>
        /// This is the normal path: both flags are cleared and the results are stored as given.
        /// </summary>
        internal static EventExecutionResults FromResults(EventExecutionResult globalResult, EventExecutionResult localResult) => new EventExecutionResults(globalResult, localResult, isLicenseValid: true, isOperationForbidden: false);
        public EventExecutionResult GlobalExecutionResult => globalExecutionResult;
        public EventExecutionResult LocalExecutionResult => localExecutionResult;
        public bool IsLicenseValid => isLicenseValid;
        public bool IsOperationForbidden => isOperationForbidden;
    }
    public class EventExecutionResult
    {
        private readonly bool isSuccess;
        private readonly bool scriptExists;
        private readonly string errorMessage;
        private readonly EventModels.EventBase modelBase;
        private readonly bool isLicenseValid;
        internal const string EventLicenseMessage = "This protocol uses event scripting. Your software license does not include support for script execution. <a>Upgrade your license to Pro</a> to enable script execution.";
        internal const string ReportPermissionMessage = "This protocol uses report scripting. You do not have permission to execute scripts. Please contact your system administrator for more information.";
        private EventExecutionResult(bool isSuccess, string errorMessage, bool scriptExists, bool isLicenseValid = true, EventModels.EventBase modelBase = null)
        {
            this.isSuccess = isSuccess;
            this.errorMessage = errorMessage;
            this.scriptExists = scriptExists;
            this.isLicenseValid = isLicenseValid;
            this.modelBase = modelBase;
        }
        /// <summary>
        /// Only this factory sets IsSuccess to true and attaches the caller's model.
        /// </summary>
        internal static EventExecutionResult FromModel(EventModels.EventBase modelBase) => new EventExecutionResult(isSuccess: true, null, scriptExists: true, isLicenseValid: true, modelBase);
        /// <summary>
        /// ScriptExists stays true, which sets an error apart from the case where no script exists.
        /// </summary>
        internal static EventExecutionResult FromError(string errorMessage) => new EventExecutionResult(isSuccess: false, errorMessage, scriptExists: true, isLicenseValid: true, EventBaseHolder.EventBaseValue);
        /// <summary>
        /// Like an error, this has IsSuccess false, but ErrorMessage is null. Callers must check
        /// ScriptExists to know the script was absent rather than failed. All three factories set
        /// IsLicenseValid to true.
        /// </summary>
        internal static EventExecutionResult WithoutScript() => new EventExecutionResult(isSuccess: false, null, scriptExists: false, isLicenseValid: true, EventBaseHolder.EventBaseValue);
        public bool IsSuccess => isSuccess;
        public bool ScriptExists => scriptExists;
        public string ErrorMessage => errorMessage;
        public EventModels.EventBase ModelBase => modelBase;
        public bool IsLicenseValid => isLicenseValid;
    }
}
namespace AppSupport
{
    using NormeRex.PlugIns;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    internal class FlagTransaction : MarshalByRefObject, IFlagging, NormeRex.PlugIns.Interfaces.ITransaction
    {
        private readonly IFlagging flagging;
        /// <summary>
        /// This is the working copy. Changes stay here until Commit pushes them back to the source.
        /// </summary>
        private readonly List<NormeRex.Data.Pmc.FlagReference> flagReferences = new List<NormeRex.Data.Pmc.FlagReference>();
        public FlagTransaction(IFlagging flagging)
        {
            this.flagging = flagging ?? throw new ArgumentNullException("flagging");
            // The copy is seeded from the source's current flags, and each one is converted with
            // FlagReference.FromReference(reference, true).
            FlagReferences.AddRange(flagging.GetFlags().Select(reference => NormeRex.Data.Pmc.FlagReference.FromReference(reference, true)));
        }
        private IFlagging Flagging => flagging;
        private List<NormeRex.Data.Pmc.FlagReference> FlagReferences => flagReferences;
        /// <summary>
        /// This returns true only when a matching entry also has FlagState set, so an entry kept
        /// with a false state counts as unflagged.
        /// </summary>
        public bool IsFlagged(NormeRex.Data.Pmc.DataPointReference reference) => FlagReferences.Any((NormeRex.Data.Pmc.FlagReference flag) => IsSameReference(flag, reference) ? flag.FlagState : false);
        public void SetFlagged(NormeRex.Data.Pmc.FlagReference reference)
        {
            // Entries are matched on Container, Matrix, Position and Point, not on object
            // identity. A match is replaced at the same index, so the list order is kept and a
            // cleared flag stays in the list with its new state instead of being removed.
            NormeRex.Data.Pmc.FlagReference existing = FlagReferences.FirstOrDefault((NormeRex.Data.Pmc.FlagReference flag) => IsSameReference(flag, reference));
            if (existing != null)
            {
                int index = FlagReferences.IndexOf(existing);
                FlagReferences[index] = reference;
            }
            else
            {
                FlagReferences.Add(reference);
            }
        }
        public void SetFlagged(NormeRex.Data.Pmc.FlagReference[] references)
        {
            // References are applied in array order, so when the same point appears twice, the
            // later entry wins.
            NormeRex.Data.Pmc.FlagReference[] array = references;
            for (int i = 0; i < array.Length; i++)
            {
                NormeRex.Data.Pmc.FlagReference reference = array[i];
                SetFlagged(reference);
            }
        }
        /// <summary>
        /// Only entries with FlagState set are returned. Entries that were cleared are left out.
        /// </summary>
        public NormeRex.Data.Pmc.DataPointReference[] GetFlags() => (from flag in FlagReferences
                                                                     where flag.FlagState
                                                                     select flag).ToArray();
        private bool IsSameReference(NormeRex.Data.Pmc.DataPointReference left, NormeRex.Data.Pmc.DataPointReference right) => left.Container == right.Container && left.Matrix == right.Matrix && left.Position == right.Position && left.Point == right.Point;
        public void Commit()
        {
            // SequenceEqual depends on order and uses the elements' default equality. When the
            // working list differs from the source's flags, the whole list is written back,
            // including entries whose state is false.
            NormeRex.Data.Pmc.DataPointReference[] first = Flagging.GetFlags();
            if (!FlagReferences.SequenceEqual(first))
            {
                Flagging.SetFlagged(FlagReferences.ToArray());
            }
        }
    }
}
namespace NormeRex.Scripting.Events
{
    using NormeRex.PlugIns.Scripts;
    /// <summary>
    /// The stored parameters are typed by T, so each executor is bound to one kind of event
    /// parameters.
    /// </summary>
    public class EventScriptingExecutor<T> : IEventScriptingExecutor where T : EventModelParameters.EventParametersBase
    {
        private readonly EventScriptingManager manager;
        private readonly T parameters;
        internal EventScriptingExecutor(EventScriptingManager manager, T parameters)
        {
            this.manager = manager;
            this.parameters = parameters;
        }
        public T Parameters => parameters;
        /// <summary>
        /// Execution is passed on to the manager with the stored parameters, and the manager's
        /// results are returned unchanged.
        /// </summary>
        public EventExecutionResults Execute(NormeRex.Data.Roslyn.EventType eventType) => manager.ExecuteEvent(eventType, Parameters);
    }
}
