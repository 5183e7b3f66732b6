using System;
using NormeRex.Data;
using NormeRex.PlugIns.Scripts;
using NormeRex.PlugIns.Scripts.Events;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    /// <summary>
    /// Derives from MarshalByRefObject so scripts reach the model by reference across an
    /// application domain boundary.
    /// </summary>
    public abstract class EventBase : MarshalByRefObject, IEventBase
    {
        private readonly IEventScriptUi _eventScriptUi;
        private readonly IScriptErrorReporting _errorReporting;

        /// <summary>
        /// Error reporting writes to the log file for this event type; the UI is taken from the
        /// parameters.
        /// </summary>
        protected EventBase(EventParametersBase parameters) : this(new ScriptErrorReporting(parameters.LogsFilePath, parameters.EventType))
        {
            _eventScriptUi = parameters.ScriptUi;
        }

        /// <summary>
        /// A null reporter is rejected here, so Out is never null.
        /// </summary>
        private EventBase(IScriptErrorReporting @out)
        {
            if (@out == null) throw new ArgumentNullException("out");
            _errorReporting = @out;
        }

        public IEventScriptUi Ui { get { return _eventScriptUi; } }
        public IScriptErrorReporting Out { get { return _errorReporting; } }
        /// <summary>
        /// In cases where an action should be done after the script has been evaluated, but before finalizing the results
        /// of the script, i.e. cleaning up resources of the script after it has been executed.
        /// </summary>
        public virtual bool PostScriptAction(out string errorMessage)
        {
            // The base has nothing to finish, so it reports success with no message.
            errorMessage = null;
            return true;
        }
    }

    /// <summary>
    /// Import event; gives scripts the file, the file list, the layout and the measurements.
    /// </summary>
    [Serializable]
    public class ImportMeasurementsEventModel : EventBase, IImportMeasurements
    {
        public ImportMeasurementsEventModel(ImportMeasurementsParameters parameters) : base(parameters)
        {
            Import = new EventImport(parameters.File, parameters.Files, parameters.LayoutDetails, parameters.Measurements);
        }
        public IEventImport Import { get; }
    }

}
