/*
 * Builds and caches an expression Evaluator for one container index at a time. Each evaluator is
 * loaded with the transform class's variables, the transform output variables for that container
 * and any locally added variables, plus XML documents and context properties from the processor
 * data. A change to either watched variable collection sets a dirty flag, so the next GetEvaluator
 * call rebuilds the evaluator. Asking for a different container index also forces a rebuild.
 * Loaded XML documents are kept and reused across rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.ProcessorData;

namespace NormeRex.MatrixTransform.Analysis
{
	internal class EvaluatorProvider : IDisposable
	{
		private readonly IProcessorData _processorData;
		private readonly TransformOutputData _transformOutputData;
		private readonly ClassName? _currentClassName;
		/// <summary>
		/// Holds variables added through AddCurrentVariable. Their values are set after the
		/// transform outputs, so they are applied last.
		/// </summary>
		private readonly ObservableCollection<TransformOutputData.TransformOutputVariable> _currentVariablesCollection
			= new ObservableCollection<TransformOutputData.TransformOutputVariable>();

		private Evaluator _evaluator;
		private bool _dataChanged;
		private int _evaluatorContainerIndex;
		private XDocument _mtaXDocument;
		private XDocument _runXDocument;

		private bool _isDisposed;

		/// <summary>
		/// These optional context values are copied onto the evaluator on every GetEvaluator call;
		/// null leaves the evaluator's own value as it is.
		/// </summary>
		internal int? EvaluationContextContainer { get; set; }

		internal int? EvaluationContextMatrix { get; set; }

		internal int? EvaluationContextPosition { get; set; }



		internal EvaluatorProvider(IProcessorData processorData, TransformOutputData transformOutputData)
			: this(processorData, transformOutputData, null) { }

		internal EvaluatorProvider(IProcessorData processorData, TransformOutputData transformOutputData, ClassName? currentClassName)
		{
			_processorData = processorData;
			_transformOutputData = transformOutputData;
			_currentClassName = currentClassName;

			// Any change to the shared output collection itself marks the cached evaluator stale.
			// Editing an item's Value raises no CollectionChanged, so it does not.
			if (_transformOutputData != null)
				_transformOutputData.TransformOutputVariables.CollectionChanged += VariableCollectionChanged;

			_currentVariablesCollection.CollectionChanged += VariableCollectionChanged;
		}

		internal Evaluator GetEvaluator(int zContainerIndex)
		{
			// The cache tracks zContainerIndex, so a call with a different container rebuilds
			// the evaluator, as does a collection change that set _dataChanged.
			if (_evaluator == null || _dataChanged || _evaluatorContainerIndex != zContainerIndex)
			{
				UpdateEvaluator(zContainerIndex);
				_evaluatorContainerIndex = zContainerIndex;
				_dataChanged = false;
			}
			// Context is reapplied even to a cached evaluator, so context values set since the
			// last call take effect.
			SetEvaluationContext();
			return _evaluator;
		}

		/// <summary>
		/// Disposes and drops the evaluator and the local variables, and also resets the three
		/// context values; ClearVariablesOnly does the same but keeps the context values.
		/// </summary>
		internal void Clear()
		{
			if (_evaluator != null)
				_evaluator.Dispose();
			_evaluator = null;
			_currentVariablesCollection.Clear();
			EvaluationContextContainer = EvaluationContextMatrix = EvaluationContextPosition = null;
		}

		internal void ClearVariablesOnly()
		{
			if (_evaluator != null)
				_evaluator.Dispose();
			_evaluator = null;
			_currentVariablesCollection.Clear();
		}

		private void SetEvaluationContext()
		{
			if (EvaluationContextContainer.HasValue)
				_evaluator.EvaluationContext.ContainerNum = EvaluationContextContainer.Value;
			if (EvaluationContextMatrix.HasValue)
				_evaluator.EvaluationContext.MatrixNum = EvaluationContextMatrix.Value;
			if (EvaluationContextPosition.HasValue)
				_evaluator.EvaluationContext.PositionNum = EvaluationContextPosition.Value;
		}

		internal void AddCurrentVariable(string name, double value)
		{
			_currentVariablesCollection.Add(new TransformOutputData.TransformOutputVariable { ReferenceName = name, Value = value });
		}

		private void UpdateEvaluator(int zContainerIndex)
		{
			// Distinct drops names that appear twice, for example a class variable "x" also added
			// locally as "x"; an empty list is passed to the Evaluator as null.
			var variables = GetVariables(zContainerIndex).Distinct().ToList();
			var eval = new Evaluator(_processorData.Containers, _processorData.LayoutDetails, variables.Count > 0 ? variables : null);
			SetVariablesValues(eval, zContainerIndex);
			SetXmlContext(eval, _processorData.MatrixAnalysisTransformFilePath, _processorData.RunDetailsFilePath);
			if (_processorData.EvaluationContextProperties != null)
				eval.EvaluationContext.Properties = _processorData.EvaluationContextProperties;
			_evaluator = eval;
		}

		private void SetXmlContext(Evaluator eval, string matrixAnalysisTransformFilePath, string runDetailsFilePath)
		{
			// Each XML file is loaded at most once per provider and then reused, so later changes
			// to the file are not picked up; a missing file leaves that context unset.
			if (!string.IsNullOrEmpty(matrixAnalysisTransformFilePath) && File.Exists(matrixAnalysisTransformFilePath))
			{
				if (_mtaXDocument == null)
					_mtaXDocument = XDocument.Load(matrixAnalysisTransformFilePath);
				eval.EvaluationContext.Xml = _mtaXDocument;
			}

			if (!string.IsNullOrEmpty(runDetailsFilePath) && File.Exists(runDetailsFilePath))
			{
				if (_runXDocument == null)
					_runXDocument = XDocument.Load(runDetailsFilePath);
				var dict = new Dictionary<string, XDocument>();
				dict.Add("run", _runXDocument);
				eval.EvaluationContext.Xmls = dict;
			}
		}

		private List<string> GetVariables(int zContainerIndex)
		{
			var list = new List<string>();
			list.AddRange(GetTransformVariables(_currentClassName));
			if (_transformOutputData != null)
				list.AddRange(_transformOutputData.TransformOutputVariables
					.Where(x => x.ContainerIndex == zContainerIndex + 1).Select(x => x.ReferenceName));
			list.AddRange(_currentVariablesCollection.Select(x => x.ReferenceName));
			return list;
		}

		private void SetVariablesValues(Evaluator evaluator, int zContainerIndex)
		{
			if (_transformOutputData != null)
			{
				foreach (var transformOutputVariable in _transformOutputData.TransformOutputVariables.Where(x => x.ContainerIndex == zContainerIndex + 1))
				{
					evaluator.SetVariableValue(transformOutputVariable.ReferenceName, transformOutputVariable.Value);
				}
			}

			//update with local variables
			foreach (var variable in _currentVariablesCollection)
			{
				evaluator.SetVariableValue(variable.ReferenceName, variable.Value);
			}
		}

		/// <summary>
		/// Maps a transform class to the input variable names it exposes: none, "x", "y", or both.
		/// Null and unlisted classes give none.
		/// </summary>
		public static IEnumerable<string> GetTransformVariables(ClassName? className)
		{
			if (className == null)
				return Enumerable.Empty<string>();

			switch (className)
			{
				case ClassName.Identity:
				case ClassName.LogDose:
				case ClassName.Log10Dose:
				case ClassName.Concentration:
				case ClassName.NormalizeToControl:
				case ClassName.LogLogAbsorbance:
				case ClassName.Reciprocal:
				case ClassName.FractionOfMax:
				case ClassName.PercentOfControl:
				case ClassName.FractionSaturation:
				case ClassName.FractionalOccupancy:
				case ClassName.LogD:
				case ClassName.MinimumDifferentiation:
				case ClassName.Luminescence:
				case ClassName.ParticleCount:
				case ClassName.AlphaSum:
				case ClassName.BetaSum:
				case ClassName.IntensityCount:
					return Enumerable.Empty<string>();
				case ClassName.YEqualsMxPlusB:
					return new List<string> { "y" };
				case ClassName.Normalize:
				case ClassName.SinglePointStatistic:
				case ClassName.PairHold:
				case ClassName.OutsideLowHighRange:
				case ClassName.FractionTotalCounts:
				case ClassName.TimesHold:
					return new List<string> { "x" };
				case ClassName.Subtract:
				case ClassName.XDivY:
					return new List<string> { "x", "y" };
				default:
					return Enumerable.Empty<string>();
			}
		}

		/// <summary>
		/// A change only marks the data stale; the rebuild waits until the next GetEvaluator call.
		/// </summary>
		private void VariableCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			_dataChanged = true;
		}
		/// <summary>
		/// Runs DisposeCore at most once; later calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if (!_isDisposed)
			{
				GC.SuppressFinalize(this);
				DisposeCore();
				_isDisposed = true;
			}
		}

		protected virtual void DisposeCore()
		{
			if (_evaluator != null)
				_evaluator.Dispose();
		}
	}
}
