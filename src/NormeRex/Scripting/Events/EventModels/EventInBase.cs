/*
 * Builds the input data shared by event scripts from one set of event parameters: data root
 * folder, launch arguments, sections, assay details and flags. Flags are exposed through a
 * FlagTransaction that wraps the parameters' flagging, and Commit forwards to it.
 */
using System;
using AppSupport;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Scripts;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    /// <summary>
    /// Provides the details, flags, and protocol details from the calculation included in the evaluated transaction.
    /// </summary>
    public abstract class EventInBase : ScriptInBase, IEventScriptIn
    {
        private readonly FlagTransaction _transactionFlagging;
        private readonly bool _isPluginMta;

        private readonly IAssayDetails _assayDetails;

        private readonly string _dataRootFolderPath;

        private readonly AnalysisLaunchParameters launchArguments;
        private readonly ISections _sections;

        protected EventInBase(EventParametersBase parameters)
            : base(parameters.ProcessorData, parameters.EvaluatorFacade)
        {
            if (parameters == null) throw new ArgumentNullException("parameters");

            // Support for matrix transform analysis is read once here, and IsPluginMta reports
            // that value for the life of this object.
            _isPluginMta = parameters.MatrixTransformAnalysisOperations.IsSupported;

            _dataRootFolderPath = parameters.DataRootFolderPath;

            _assayDetails = new EventInAssayDetails(parameters, EvaluatorFacade);

            launchArguments = parameters.LaunchParameters;
            _sections = parameters.Sections;
            _transactionFlagging = new FlagTransaction(parameters.Flagging);
        }

        private FlagTransaction TransactionFlagging { get { return _transactionFlagging; } }
        protected override bool IsPluginMta { get { return _isPluginMta; } }
        /// <summary>
        /// Every event input uses 1 as its default evaluator container index.
        /// </summary>
        protected override int DefaultEvaluatorUContainerIndex { get { return 1; } }
        public override IAssayDetails AssayDetails { get { return _assayDetails; } }
        public string DataRootFolderPath { get { return _dataRootFolderPath; } }
        public AnalysisLaunchParameters LaunchArguments { get { return launchArguments; } }

        public ISections Sections { get { return _sections; } }
        public IFlagging Flags { get { return TransactionFlagging; } }

        /// <summary>
        /// PreCalculateEventIn overrides this to also commit its QC protocol after calling this
        /// base version.
        /// </summary>
        public override void Commit()
        {
            TransactionFlagging.Commit();
        }
    }
}
