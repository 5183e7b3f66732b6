using NormeRex.PlugIns;
using NormeRex.PlugIns.Scripts;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
	public class CalculationStartedEventIn : ScriptInBase, ICalculationStartedScriptIn
	{
		private readonly IAssayDetails _assayDetails;

		private readonly IProtocol _protocol;

		private readonly string _dataRootFolder;

		private readonly AnalysisLaunchParameters _launchParameters;

		public CalculationStartedEventIn(EventParametersBase parameters) :
			base(parameters.ProcessorData, parameters.EvaluatorFacade)
		{
			// Both assay details and the evaluator facade come from the same parameters, so they
			// describe one calculation.
			_assayDetails = new ReportInAssayDetails(parameters.ProcessorData, parameters.EvaluatorFacade);
			_protocol = new Protocol(parameters.ContentFolder);
			_dataRootFolder = parameters.DataRootFolderPath;
			_launchParameters = parameters.LaunchParameters;
		}

		/// <summary>
		/// Fixed for this event type. The plugin is treated as multithreaded apartment, and the
		/// default evaluator container index is 0.
		/// </summary>
		protected override bool IsPluginMta => true;

		protected override int DefaultEvaluatorUContainerIndex => 0;

		/// <summary>
		/// Provides details of the assay to be calculated.
		/// </summary>
		public override IAssayDetails AssayDetails => _assayDetails;

		/// <summary>
		/// Provides protocol details used in the assay.
		/// </summary>
		public IProtocol Protocol => _protocol;

		/// <summary>
		/// Provides assay data root folder.
		/// </summary>
		public string DataRootFolderPath => _dataRootFolder;

		/// <summary>
		/// Provides launch parameters for current calculation.
		/// </summary>
		public AnalysisLaunchParameters LaunchArguments => _launchParameters;

		/// <summary>
		/// Left empty on purpose so a script's commit at calculation start has no effect.
		/// </summary>
		public override void Commit()
		{
		}
	}
}
