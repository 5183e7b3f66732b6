/*
 * Immutable bundle of what a report script event model needs: processor data, evaluator facade,
 * script UI, protocol, logs folder and a container number. No argument is checked here.
 * ReportScriptEventModel rejects a null ScriptUi and hands LogsFolder to ReportOut as its log
 * path.
 */
using NormeRex.Data;

namespace NormeRex.PlugIns.Scripts.ReportModels
{
    public class ReportScriptEventModelParameters
    {
        private readonly IProcessorData _processorData;
        private readonly IEvaluatorFacade _evaluatorFacade;
        private readonly ScriptUi _scriptUi;
        private readonly IProtocol _protocol;
        private readonly string _logsFolder;
        /// <summary>
        /// Stored and exposed as given, with no range check.
        /// </summary>
        private readonly int _uContainerNum;

        public ReportScriptEventModelParameters(IProcessorData processorData, IEvaluatorFacade evaluatorFacade, ScriptUi scriptUi, IProtocol protocol, string logsFolder, int uContainerNum) {
            _processorData = processorData;
            _evaluatorFacade = evaluatorFacade;
            _scriptUi = scriptUi;
            _protocol = protocol;
            _logsFolder = logsFolder;
            _uContainerNum = uContainerNum;
        }

        public IProcessorData ProcessorData => _processorData;

        public IEvaluatorFacade EvaluatorFacade => _evaluatorFacade;

        public ScriptUi ScriptUi => _scriptUi;

        public IProtocol Protocol => _protocol;

        public string LogsFolder => _logsFolder;

        public int UContainerNum => _uContainerNum;
    }
}
