/*
 * Maps one abstract processor-data source onto the four data properties that contextual evaluators
 * expose, reading the source anew on every property access.
 */
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns;

namespace AnalysisEvaluation
{
	/// <summary>
	/// Each data property gives null when the source is null, rather than throwing.
	/// </summary>
	internal abstract class ProcessorEvaluatorBase : ContextualEvaluatorBase
	{
		/// <summary>
		/// BundleContextualEvaluator supplies this from its host's ProcessorData, so all evaluators
		/// on one host see the same data.
		/// </summary>
		protected abstract IProcessorData ProcessorDataSource { get; }

		public override Layout Layout
		{
			get
			{
				// Reading the source once into a local means the null check and the member read
				// use the same object.
				IProcessorData data = ProcessorDataSource;
				return data == null ? null : data.LayoutDetails;
			}
		}

		public override Containers<double> Pmc
		{
			get
			{
				IProcessorData data = ProcessorDataSource;
				return data == null ? null : data.Containers;
			}
		}

		public override FieldContainers FieldContainers
		{
			get
			{
				IProcessorData data = ProcessorDataSource;
				return data == null ? null : data.FieldData;
			}
		}

		public override SupportedMeasurements SupportedMeasurements
		{
			get
			{
				IProcessorData data = ProcessorDataSource;
				return data == null ? null : data.Measurements;
			}
		}
	}
}
