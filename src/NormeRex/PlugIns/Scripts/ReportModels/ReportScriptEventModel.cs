/*
 * Bundles the input, output and UI objects a report script receives, all built from one parameters
 * object. In wraps every parameter, Out logs to LogsFolder, and Ui must be non-null. The ScriptUi
 * check runs after In and Out have already been created.
 */
using System;
using NormeRex.PlugIns.Scripts.Events;

namespace NormeRex.PlugIns.Scripts.ReportModels
{
    public class ReportScriptEventModel : MarshalByRefObject, IReportScriptEventModel
    {
        private readonly ReportOut _out;
        private readonly IReportScriptIn _in;
        private readonly IScriptUi _scriptUi;

        public ReportScriptEventModel(ReportScriptEventModelParameters parameters) {
            if (parameters == null) {
                throw new ArgumentNullException(nameof(parameters));
            }
            _in = new ReportIn(parameters);
            _out = new ReportOut(parameters.LogsFolder);
            _scriptUi = parameters.ScriptUi ?? throw new ArgumentNullException(nameof(parameters.ScriptUi));
        }

        public ReportOut Out => _out;
        public IReportScriptIn In => _in;

        public IScriptUi Ui => _scriptUi;
    }
}
