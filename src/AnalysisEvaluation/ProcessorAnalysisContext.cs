/*
 * Ties one processor's data and analysis outputs to a single AnalysisEvaluatorHost created in the
 * constructor. Every evaluator handed out by GetEvaluator and every registered custom function
 * goes through that one host, and Dispose releases it.
 */
using NormeRex.PlugIns;
using NormeRex.Data.Analysis;
using NormeRex.PlugIns.Expressions;
using System;
using System.Collections.Generic;

namespace AnalysisEvaluation
{
	internal class ProcessorAnalysisContext : IAnalysisContext, IDisposable
	{
		private readonly IProcessorData processorData;
		private readonly AnalysisOutputs transformOutputs;
		private readonly AnalysisEvaluatorHost bundle;
		private bool disposed;

		/// <summary>
		/// Only processorData is checked for null; transformOutputs is passed to the host as given.
		/// </summary>
		public ProcessorAnalysisContext(IProcessorData processorData, AnalysisOutputs transformOutputs)
		{
			if (processorData == null)
			{
				throw new ArgumentNullException("processorData");
			}

			this.processorData = processorData;
			this.transformOutputs = transformOutputs;
			bundle = new AnalysisEvaluatorHost(ProcessorData, transformOutputs);
		}

		public IProcessorData ProcessorData
		{
			get
			{
				return processorData;
			}
		}

		public AnalysisOutputs TransformOutputs
		{
			get
			{
				return transformOutputs;
			}
		}

		private AnalysisEvaluatorHost Bundle
		{
			get
			{
				return bundle;
			}
		}

		public void RegisterCustomFunctions(IEnumerable<CustomFunctionDefinition> functions)
		{
			Bundle.AddCustomFunctions(functions);
		}

		public IContextualEvaluator GetEvaluator()
		{
			return new BundleContextualEvaluator(Bundle);
		}

		public void AdjustCulture()
		{
			Bundle.AdjustCulture();
		}

		/// <summary>
		/// The disposed flag makes repeat calls return early, so the host is disposed only once.
		/// </summary>
		public void Dispose()
		{
			if (disposed)
			{
				return;
			}

			GC.SuppressFinalize(this);
			Bundle.Dispose();
			disposed = true;
		}
	}
}
