/*
 * Sorts matrix snippets into field and numeric groups and, keeping input order, builds the matrix
 * descriptors that are passed on as SupportedMeasurements with the plate width and height. The
 * constructor does all the sorting once, and ToSupportedMeasurements only wraps the stored
 * descriptors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.EnSight30
{
	internal class SupportedMeasurementsEx
	{
		public int NumPlates { get; }
		public int Width { get; }
		public int Height { get; }
		public MatrixSnippet[] AllSnippets { get; }
		public MatrixSnippet[] NumericSnippets { get; }
		public MatrixSnippet[] FieldSnippets { get; }

		private readonly Matrix[] _allMatrices;

		public SupportedMeasurementsEx(IEnumerable<MatrixSnippet> matrices, int width, int height, int numPlates)
		{
			if (matrices == null)
			{
				throw new ArgumentNullException(nameof(matrices));
			}

			var allSnippetsList = new List<MatrixSnippet>();
			var numericSnippets = new List<MatrixSnippet>();
			var fieldSnippets = new List<MatrixSnippet>();
			var allMatrices = new List<Matrix>();
			foreach (MatrixSnippet matrixResultDefinition in matrices)
			{
				allSnippetsList.Add(matrixResultDefinition);
				// Prefixes the calculation name when there is one: calculation "Ratio" with name
				// "Signal" gives "Ratio - Signal", and an empty calculation gives just "Signal".
				var fullName = ((string.IsNullOrEmpty(matrixResultDefinition.CalculationName) ? "" : matrixResultDefinition.CalculationName + " - ") + matrixResultDefinition.Name);
				if (matrixResultDefinition.IsFieldData)
				{
					fieldSnippets.Add(matrixResultDefinition);
					// A field snippet adds a Field descriptor only for an Endpoint reading, and
					// that descriptor has no Id; other field snippets appear only in
					// FieldSnippets.
					if (matrixResultDefinition.ReadingParameters.Type == MatrixType.Endpoint)
					{
						allMatrices.Add(new Matrix
						{
							Name = fullName,
							Type = MatrixType.Field,
						});
					}

				}
				else
				{
					numericSnippets.Add(matrixResultDefinition);
					// Cycle is set as the X axis for every numeric matrix, but it is flagged as
					// specified only for Kinetics ones.
					allMatrices.Add(new Matrix
					{
						Id = fullName,
						Name = fullName,
						Type = matrixResultDefinition.ReadingParameters.Type,
						XAxisTypeSpecified = matrixResultDefinition.ReadingParameters.Type == MatrixType.Kinetics,
						XAxisType = AxisType.Cycle,
					});
				}
			}

			_allMatrices = allMatrices.ToArray();
			AllSnippets = allSnippetsList.ToArray();
			NumericSnippets = numericSnippets.ToArray();
			FieldSnippets = fieldSnippets.ToArray();
			NumPlates = numPlates;
			Width = width;
			Height = height;
		}

		public SupportedMeasurements ToSupportedMeasurements()
		{
			return new SupportedMeasurements(_allMatrices, Width, Height, false, false);
		}
	}
}
