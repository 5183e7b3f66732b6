/*
 * Extension methods that build chart axis titles, derive a matrix definition with number
 * formatting from raw values, describe plate or rack layouts as text, and check whether imported
 * measurements match an expected shape. Compare is the main path. It checks for nulls and the well
 * count, then plate or rack geometry, then the main matrices pair by pair, then the field
 * matrices. A field mismatch is classed as missing or excess before the generic not-equal message
 * is used. Title helpers prefer an explicit title and otherwise generate a name and units from the
 * matrix type.
 */
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using System;
using System.Linq;
using System.Text;

namespace NormeRex.Data
{
	public static class SupportedMeasurementsExtensions
	{
		/// <summary>
		/// The product of the grid sides, e.g. 8 by 12 gives 96; Compare treats a result below 1 as
		/// nothing to validate.
		/// </summary>
		public static int GetNumWells(this SupportedMeasurements measurements)
		{
			return measurements.Height * measurements.Width;
		}

		/// <summary>
		/// An explicit title wins. Otherwise the generated name gets units in parentheses, e.g.
		/// Spectral with no stored units gives "Wavelength (nm)". A stored empty XAxisUnits is not
		/// null, so it overrides the generated units and drops the parentheses.
		/// </summary>
		public static string GetXAxisTitle(this Matrix matrix)
		{
			if (!string.IsNullOrEmpty(matrix.XAxisTitle))
			{
				return matrix.XAxisTitle;
			}

			var name = GenerateXAxisName(matrix);
			var units = matrix.XAxisUnits ?? GenerateXAxisUnits(matrix);
			return GetTitle(name, units);
		}

		public static string GetTitle(this MatrixAxis axis)
		{
			return GetTitle(axis.Name, axis.Units);
		}

		/// <summary>
		/// Parentheses appear only for non-empty units, so ("Cycle", "") yields just "Cycle".
		/// </summary>
		private static string GetTitle(string name, string units)
		{
			var unitsText = string.IsNullOrEmpty(units) ? "" : " (" + units + ")";
			return name + unitsText;
		}

		public static string GenerateXAxisName(this Matrix matrix)
		{
			switch (matrix.Type)
			{
				case MatrixType.Kinetics:
					// Uses the axis type's enum name, e.g. "Time" or "Cycle".
					return $"{matrix.XAxisType}";
				case MatrixType.Spectral:
					return "Wavelength";
				case MatrixType.ZFocusScan:
					return "Distance";
				case MatrixType.Scan:
					return "X";
				default:
					return "";
			}
		}

		public static string GenerateIndexAxisTitle(this MatrixType type)
		{
			switch (type)
			{
				case MatrixType.Kinetics:
					return "Cycle";
				case MatrixType.Spectral:
					return "Scan Index";
				case MatrixType.ZFocusScan:
					// ZFocusScan shares the "Distance" label with its X axis name.
					return "Distance";
				default:
					return string.Empty;
			}
		}

		public static string GenerateXAxisUnits(this Matrix matrix)
		{
			if (!string.IsNullOrEmpty(matrix.XAxisTitle))
			{
				// This returns null when an explicit title is set; GetXAxisTitle only reaches this
				// method when the title is empty, so this branch matters only for other callers.
				return null;
			}

			switch (matrix.Type)
			{
				case MatrixType.Kinetics:
					// Only a Time axis gets "seconds"; a Cycle axis has no units.
					return matrix.XAxisType == AxisType.Time ? "seconds" : string.Empty;
				case MatrixType.Spectral:
					return "nm";
				case MatrixType.ZFocusScan:
					return "mm";
				default:
					return string.Empty;
			}
		}

		public static string GenerateYAxisName(this Matrix matrix)
		{
			return "Measurement";
		}

		public static string GetYAxisTitle(this Matrix matrix)
		{
			// A null or empty stored title falls back to the fixed "Measurement" name.
			if (string.IsNullOrEmpty(matrix.YAxisTitle))
			{
				return GenerateYAxisName(matrix);
			}

			return matrix.YAxisTitle;
		}

		public static Matrix ResolveMatrixDefinition(this IMatrix<double> matrix, string id, string name, MatrixType type)
		{
			var result = new Matrix { Type = type, Id = id, Name = name };
			result.NumericalFormatting = GetNumFormatting(matrix);

			// Only Kinetics marks the axis type as specified. Thanks to the short-circuit,
			// ResolveXAxisValues is called only for Kinetics; non-null X values give Time,
			// otherwise Cycle.
			result.XAxisTypeSpecified = type == MatrixType.Kinetics;
			result.XAxisType = result.XAxisTypeSpecified && matrix.ResolveXAxisValues() != null ? AxisType.Time : AxisType.Cycle;
			return result;
		}

		public static bool IsKinetic(this MatrixType matrixType)
		{
			// Anything except Endpoint, Field and Scan counts as kinetic, so Spectral and
			// ZFocusScan return true.
			return matrixType != MatrixType.Endpoint && matrixType != MatrixType.Field && matrixType != MatrixType.Scan;
		}

		public static bool IsField(this MatrixType type)
		{
			return type == MatrixType.Field;
		}

		/// <summary>
		/// Every value is scanned. One magnitude of at least 1e7, e.g. 12,345,678, switches to
		/// whole numbers. With no values, Any is false and six significant figures are used.
		/// </summary>
		private static MatrixNumericalFormatting GetNumFormatting(IMatrix<double> matrix)
		{
			//  check size first
			if (MatrixHelpers.EnumerateValues<double>(matrix).Any(x => Math.Abs(x) >= 10000000.0))
			{
				//  larger numbers, use decimal places
				return new MatrixNumericalFormatting()
				{
					Type = MatrixNumericalFormattingType.DecimalPlaces,
					Precision = 0
				};
			}

			//  use significant figures
			return new MatrixNumericalFormatting()
			{
				Type = MatrixNumericalFormattingType.SignificantFigures,
				Precision = 6
			};
		}

		public static MeasurementsComparisonResult Compare(this SupportedMeasurements expected, SupportedMeasurements actual)
		{
			// A null container or a null Matrices array on either side is reported as not equal
			// rather than throwing.
			if (expected?.Matrices == null || actual?.Matrices == null)
			{
				return MeasurementsComparisonResult.CreateNotEqual("Unable to validate measurements. Measurements are not available.");
			}

			// An expected layout with zero wells, e.g. width 0, is accepted without looking at any
			// matrices.
			if (expected.GetNumWells() < 1)
			{
				return MeasurementsComparisonResult.CreateEqual();
			}

			if (!HasCompatibleFormatting(expected, actual))
			{
				return MeasurementsComparisonResult.CreateNotEqual("The imported data is " + GetFormatDescription(actual) + " whereas a " + GetFormatDescription(expected) + " is expected.");
			}

			if (!AreCompatible(expected.Matrices, actual.Matrices, out string result))
			{
				return MeasurementsComparisonResult.CreateNotEqual(result);
			}

			// If the field matrices also match, the result is equal. Otherwise result keeps the
			// field mismatch text for the final fallback.
			if (AreCompatible(expected.FieldMatrices, actual.FieldMatrices, out result))
			{
				return MeasurementsComparisonResult.CreateEqual();
			}

			// Missing is checked before extra; the two cannot both hold, since each needs fields
			// on exactly one side.
			if (HasMissingField(expected, actual))
			{
				return MeasurementsComparisonResult.CreateMissingField();
			}

			if (HasExtraField(expected, actual))
			{
				return MeasurementsComparisonResult.CreateExcessField();
			}

			return MeasurementsComparisonResult.CreateNotEqual(result);
		}

		static bool HasField(SupportedMeasurements x)
		{
			// A null or empty field array both count as having no field.
			return x.FieldMatrices?.Length > 0;
		}

		private static bool HasMissingField(SupportedMeasurements expectedMeasurements, SupportedMeasurements actualMeasurements)
		{
			return HasField(expectedMeasurements) && !HasField(actualMeasurements);
		}

		private static bool HasExtraField(SupportedMeasurements expectedMeasurements, SupportedMeasurements actualMeasurements)
		{
			return !HasField(expectedMeasurements) && HasField(actualMeasurements);
		}

		private static bool HasCompatibleFormatting(SupportedMeasurements expectedMeasurements, SupportedMeasurements actualMeasurements)
		{
			// Width and the rack flag must always match, but height is compared only for
			// microplates. Two racks of 24 with different heights are therefore compatible.
			return expectedMeasurements.Width == actualMeasurements.Width
				&& expectedMeasurements.IsRack == actualMeasurements.IsRack
				&& (expectedMeasurements.IsRack || expectedMeasurements.Height == actualMeasurements.Height);
		}

		private static string GetFormatDescription(SupportedMeasurements measurements)
		{
			// Produces e.g. "Rack of 24" or "Microplate 12x8", with width before height.
			return measurements.IsRack ? $"Rack of {measurements.Width}" : $"Microplate {measurements.Width}x{measurements.Height}";
		}

		/// <summary>
		/// Matrices are paired by position, not by Id or Name, and the first mismatch message is
		/// returned.
		/// </summary>
		private static bool AreCompatible(Matrix[] expectedMatrices, Matrix[] actualMatrices, out string result)
		{
			result = null;
			if (expectedMatrices.Length != actualMatrices.Length)
			{
				result = $"The imported data contains {actualMatrices.Length} matrices, whereas {expectedMatrices.Length} matrices are expected.";
				return false;
			}

			for (var i = 0; i < expectedMatrices.Length; i++)
			{
				var expected = expectedMatrices[i];
				var actual = actualMatrices[i];

				if (expected.Type != actual.Type)
				{
					result = $"The imported data contains {actual.Type} data where {expected.Type} data is expected.";
					return false;
				}

				// An unspecified axis type counts as Cycle, so an unflagged matrix matches one
				// flagged Cycle.
				var expectedXAxisType = expected.XAxisTypeSpecified ? expected.XAxisType : AxisType.Cycle;
				var actualXAxisType = actual.XAxisTypeSpecified ? actual.XAxisType : AxisType.Cycle;

				// Axis type mismatches are reported only for Kinetics; other types need only equal
				// Type.
				if (expected.Type == MatrixType.Kinetics
						&& expectedXAxisType != actualXAxisType)
				{
					result = $"The imported data contains {actual.Type} ({actualXAxisType}) data where {expected.Type} ({expectedXAxisType}) data is expected.";
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// One matrix without fields gives e.g. "Time Kinetics", and two of the same type give e.g.
		/// "Endpoint Dual". Any other case, including two different types or any field matrix,
		/// falls through to counts, e.g. "3 measurement matrices and 1 field matrix".
		/// </summary>
		public static string GetDescription(this SupportedMeasurements measurements)
		{
			if (measurements == null || measurements.Matrices.Length < 1)
			{
				return "N/A";
			}

			var hasFields = measurements.FieldMatrices?.Any() == true;
			if (!hasFields)
			{
				var matrix = measurements.Matrices[0];

				if (measurements.Matrices.Length == 1)
				{
					return GetMatrixDescription(matrix);
				}
				else if (measurements.Matrices.Length == 2)
				{
					if (measurements.Matrices[0].Type == measurements.Matrices[1].Type)
					{
						return $"{GetMatrixDescription(matrix)} Dual";
					}
				}
			}

			var sb = new StringBuilder();
			var matricesText = $"{measurements.Matrices.Length} measurement {GetMatrixText(measurements.Matrices.Length)}";
			sb.Append(matricesText);
			if (hasFields)
			{
				sb.Append($" and {measurements.FieldMatrices.Length} field {GetMatrixText(measurements.FieldMatrices.Length)}");
			}

			return sb.ToString();
		}

		private static string GetMatrixDescription(Matrix matrix)
		{
			// Only Kinetics is prefixed with its axis type, since that is where the axis type is
			// meaningful.
			if (matrix.Type == MatrixType.Kinetics)
			{
				return $"{matrix.XAxisType} {matrix.Type}";
			}
			else
			{
				return $"{matrix.Type}";
			}
		}

		public static string GetLayoutDescriptionForProtocolName(this SupportedMeasurements measurements)
		{
			var layoutDescription = measurements.GetLayoutDescription();

			// Plates come back as e.g. "12x8", and racks are wrapped as "(Racks of 24)".
			if(!measurements.IsRack)
				return layoutDescription;

			return $"({layoutDescription})";
		}

		public static string GetLayoutDescription(this SupportedMeasurements measurements)
        {
            if (!measurements.IsRack)
                return $"{measurements.Width}x{measurements.Height}";

            return $"Racks of {measurements.Width}";
        }

		public static int ResolveNumberOfContainers(this Containers<double> containers, SupportedMeasurements measurements)
		{
			// Measurements is validated before containers, so with both null the exception names
			// measurements.
			if (measurements == null)
				throw new ArgumentNullException(nameof(measurements));

			if (containers == null)
				throw new ArgumentNullException(nameof(containers));

			return containers.ResolveNumberOfContainers(measurements.UsePlexContainers);
		}

		public static int ResolveNumberOfContainers(this Containers<double> containers, bool usePlexContainers)
		{
			if (containers == null)
				throw new ArgumentNullException(nameof(containers));

			// Plex containers collapse to a single container whatever Count holds.
			return usePlexContainers ? 1 : containers.Count;
		}

		private static string GetMatrixText(int matrices)
		{
			// Only counts above 1 are plural, so 0 and 1 both give "matrix".
			return matrices > 1 ? "matrices" : "matrix";
		}

		public static bool HasEndpointOnly(this SupportedMeasurements measurements)
		{
			// Null measurements count as not endpoint-only. If GetAllMatrices yields nothing, All
			// returns true.
			if (measurements == null)
				return false;

			return measurements.GetAllMatrices().All(x => x.Type == MatrixType.Endpoint);
		}
	}
}
