/*
 * Describes how a measurement operation's XML nodes are matched to its matrix snippets, with the
 * operation type choosing a primary-node rule and a per-matrix node filter.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace NormeRex.ImportMethods.Custom.EnSight30
{
	internal enum OperationType
	{
		Imaging,
		LabelFree,
		TimeResolvedFluorescence,
		OtherStandard,
	}

	internal class OperationData
	{
		public OperationData(OperationType type, List<MatrixSnippet> snippets)
		{
			Type = type;
			Snippets = snippets;
		}

		public OperationType Type { get; }
		public List<MatrixSnippet> Snippets { get; }

		/// <summary>
		/// LabelFree treats only matrix index 0 as primary; every other type treats each matrix as
		/// primary.
		/// </summary>
		public bool GetOperationTypeNodeIsPrimary(int matrixIndex)
		{
			return Type != OperationType.LabelFree || matrixIndex == 0;
		}

		public Func<XmlNode, bool> GetOperationTypeNodeFilter(MatrixSnippet snippet, int matrixIndex)
		{
			switch (Type)
			{
				case OperationType.Imaging:
					return node => node.Attributes?["AnalysisParameter"]?.Value == snippet.Name;

				case OperationType.TimeResolvedFluorescence:
					// The attribute is compared to the 1-based index, so matrixIndex 0 matches
					// trfwindowindex "1", and a node lacking the attribute never matches.
					return node => node.Attributes?["trfwindowindex"]?.Value == $"{matrixIndex + 1}";

				case OperationType.OtherStandard:
				case OperationType.LabelFree:
				default:
					return node => true;
			}
		}

	}
}
