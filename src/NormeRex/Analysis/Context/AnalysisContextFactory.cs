using NormeRex.PlugIns;
using NormeRex.Data.Analysis;
using System;
using AnalysisEvaluation;

namespace NormeRex.Analysis.Context
{
	/// <summary>
	/// This implementation of <see cref="IAnalysisContextFactory"/> creates
	/// analysis contexts for processor data.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <b>Thread-safety guarantee: </b>None.<br/>
	/// </para>
	/// </remarks>
	public class AnalysisContextFactory : IAnalysisContextFactory
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public AnalysisContextFactory()
		{
		}

		/// <summary>
		/// Initializes a new analysis context instance.
		/// </summary>
		/// <param name="processorData">
		/// Processor's data. May <b>not</b> be <see langword="null"/>.
		/// </param>
		/// <param name="analysisOutputs">
		/// Analysis output model for the transform. Optional.
		/// </param>
		/// <returns>
		/// A new <see cref="IAnalysisContext"/> instance.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// Thrown when <paramref name="processorData"/> is <c>null</c>.
		/// </exception>
		public IAnalysisContext Build(IProcessorData
			processorData, AnalysisOutputs analysisOutputs = null)
		{
			// A null analysisOutputs is replaced with a new, empty AnalysisOutputs, so a context
			// always receives an outputs object.
			IProcessorData data = processorData;
			AnalysisOutputs outputs = analysisOutputs;
			if (analysisOutputs == null)
			{
				outputs = new AnalysisOutputs();
			}

			return new ProcessorAnalysisContext(data,
				outputs);
		}
	}
}
