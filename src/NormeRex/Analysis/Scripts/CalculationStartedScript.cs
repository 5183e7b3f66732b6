/*
 * Runs the scripts bound to the calculation-started event and gathers the custom functions they
 * declare. The constructor resolves its collaborators from the dependency container once and
 * builds a ScriptCodeExecutor. Execute builds one EventParametersBase from the processor data and
 * runs the executor once for the event, which yields a global and a local result. Each result goes
 * to its own ScriptErrorNotifier, built with the SAAM service and the logger. Functions from the
 * results the notifier accepts are joined into one array, global first.
 */
using System;
using System.Collections.Generic;

using NormeRex.Data;
using NormeRex.Data.Roslyn;

using NormeRex.PlugIns;
using NormeRex.PlugIns.Scripting;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Interfaces;

using NormeRex.Scripting;
using NormeRex.Scripting.Events;
using NormeRex.Scripting.Events.EventModels;
using NormeRex.Scripting.Events.EventModelParameters;

using BuildInfo;

namespace NormeRex.Analysis.Scripts
{
    /// <summary>
    /// Runs the calculation-started scripts, global and local, and collects the custom functions
    /// they define.
    /// </summary>
    public class CalculationStartedScript : ICalculationStartedScript
    {
        /// <summary>
        /// All collaborators are resolved once in the constructor and never reassigned, so each
        /// call to Execute uses the same folder data, assay data and launch parameters.
        /// </summary>
        private readonly IDependencyContainer container;
        private readonly IScriptFolderData folderData;
        private readonly IAssayData assayData;
        private readonly AnalysisLaunchParameters launchParameters;
        private readonly IAnalysisSaamService analysisSaamService;
        private readonly ScriptCodeExecutor scriptCodeExecutor;

        #region Infrastructure

        private IDependencyContainer Container { get { return container; } }

        private IScriptFolderData FolderData { get { return folderData; } }

        private IAssayData AssayData { get { return assayData; } }

        private AnalysisLaunchParameters LaunchParameters { get { return launchParameters; } }

        private IAnalysisSaamService AnalysisSaamService { get { return analysisSaamService; } }

        private ScriptCodeExecutor ScriptCodeExecutor { get { return scriptCodeExecutor; } }

        #endregion

        /// <summary>
        /// A null container throws ArgumentNullException before anything is resolved.
        /// </summary>
        public CalculationStartedScript(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;

            folderData = container.Resolve<IScriptFolderData>();
            assayData = container.Resolve<IAssayData>();
            launchParameters = container.Resolve<AnalysisLaunchParameters>();
            analysisSaamService = container.Resolve<IAnalysisSaamService>();

            // The second argument is passed as false; its meaning lies inside ScriptCodeExecutor.
            scriptCodeExecutor = new ScriptCodeExecutor(container, false);
        }

        #region ICalculationStartedScript

        /// <summary>
        /// This checks only the executor, while Execute also requires FolderData, so a true result
        /// here does not guarantee that Execute returns an array rather than null.
        /// </summary>
        public bool CanExecute()
        {
            return ScriptCodeExecutor.CanExecute(EventType.CalculationStarted);
        }

        public CustomFunctionDefinition[] Execute(IProcessorData processorData, IEvaluatorFacade evaluatorFacade, ICalculationLoggerBase logger)
        {
            // Returns null rather than an empty array when there is no folder data or no script
            // can run for this event, so callers must handle both null and empty.
            if (FolderData == null || !ScriptCodeExecutor.CanExecute(EventType.CalculationStarted))
            {
                return null;
            }

            // Building the event data reads FolderData.ScriptLogsFile, so the FolderData null
            // check above must run first.
            EventParametersBase eventData = CreateEventData(processorData, evaluatorFacade);
            // A single execution produces both the global and the local result that are split
            // apart below.
            ScriptExecutionResults scriptExecutionResults = ExecuteScript(eventData);

            // Global functions come before local ones in the returned array; duplicates are not
            // removed.
            return ReturnContextualFunctions(logger, scriptExecutionResults);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The processor data and evaluator are passed through unchanged. The logs path comes from
        /// folder data, the data root from assay data, and the launch parameters from the values
        /// resolved in the constructor.
        /// </summary>
        private EventParametersBase CreateEventData(IProcessorData processorData, IEvaluatorFacade evaluatorFacade)
        {
            string contentFolder = GetContentFolder(processorData);

            return new EventParametersBase
            {
                ProcessorData = processorData,
                EvaluatorFacade = evaluatorFacade,
                EventType = EventType.CalculationStarted,
                ContentFolder = contentFolder,
                LogsFilePath = FolderData.ScriptLogsFile,
                DataRootFolderPath = AssayData.DataRootFilePath,
                LaunchParameters = LaunchParameters
            };
        }

        private string GetContentFolder(IProcessorData processorData)
        {
            // With no ContentFolder extension, scripts see an empty content folder.
            return processorData.Extensions.TryGetValue("ContentFolder", out var contentFolder) ? contentFolder : string.Empty;
        }

        private ScriptExecutionResults ExecuteScript(EventParametersBase eventData)
        {
            return ScriptCodeExecutor.Execute<CalculationStartedEventModel>(eventData);
        }

        /// <summary>
        /// For example, 2 global functions and 3 local ones give an array of 5 whose first two
        /// entries are global. If both scripts fail, the array is empty, not null.
        /// </summary>
        private CustomFunctionDefinition[] ReturnContextualFunctions(ICalculationLoggerBase logger, ScriptExecutionResults scriptExecutionResults)
        {
            List<CustomFunctionDefinition> result = new List<CustomFunctionDefinition>();
            result.AddRange(ProcessScriptResult(logger, scriptExecutionResults));
            result.AddRange(ProcessLocalScriptResult(logger, scriptExecutionResults));
            return result.ToArray();
        }

        private IReadOnlyList<CustomFunctionDefinition> ProcessScriptResult(ICalculationLoggerBase logger, ScriptExecutionResults scriptExecutionResults)
        {
            // The global and local halves differ only in destination type, notification kind and
            // which part of the execution results they read.
            var processor = CreateProcessor(logger, EventDestinationType.Global, MtaKnownNotifications.GlobalOnCalculationStartedScriptWarning);
            return GetFunctions(processor, scriptExecutionResults.GlobalResult);
        }

        private IReadOnlyList<CustomFunctionDefinition> ProcessLocalScriptResult(ICalculationLoggerBase logger, ScriptExecutionResults scriptExecutionResults)
        {
            var processor = CreateProcessor(logger, EventDestinationType.Local, MtaKnownNotifications.LocalOnCalculationStartedScriptWarning);
            return GetFunctions(processor, scriptExecutionResults.LocalResult);
        }

        /// <summary>
        /// A failed script contributes no functions; the notifier decides whether it succeeded and
        /// reports any failure.
        /// </summary>
        private IReadOnlyList<CustomFunctionDefinition> GetFunctions(ScriptErrorNotifier processor, ScriptExecutionResult scriptExecutionResult)
        {
            CalculationStartedEventModel data;
            // The event model is available only when the notifier accepts the result, so
            // GetContextualFunctions is never called on a failed run.
            if (!processor.TryGetGlobals(scriptExecutionResult, out data))
            {
                // Returning an empty list instead of null lets AddRange in
                // ReturnContextualFunctions add nothing, so a failed global script still lets the
                // local result be processed.
                return new List<CustomFunctionDefinition>();
            }
            return data.GetContextualFunctions();
        }

        /// <summary>
        /// Each destination gets its own notification kind, so global and local script failures
        /// raise different warnings.
        /// </summary>
        private ScriptErrorNotifier CreateProcessor(ICalculationLoggerBase logger, EventDestinationType handlerType, NotificationKind notificationKind)
        {
            // A new notifier is created for each destination, so no notifier state is shared
            // between the global and local passes.
            return new ScriptErrorNotifier(AnalysisSaamService, logger, handlerType, notificationKind);
        }

        #endregion
    }
}
