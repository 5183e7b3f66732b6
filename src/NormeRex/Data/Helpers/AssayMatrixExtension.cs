/*
 * Sorts assay matrices by type: Type Field marks a field matrix and any other type a numeric one,
 * so the two filters split an array with no overlap.
 */
using System;
using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Helpers {
	public static class AssayMatrixExtension {
		public static assayMatrix[] GetNumericMatrices(this assayMatrix[] matrices) {
			// Null input yields null, not an empty array; the same holds in GetFieldMatrices.
			if (matrices == null) { return null; }
			return matrices.Where(IsNumeric).ToArray();
		}

		public static assayMatrix[] GetFieldMatrices(this assayMatrix[] matrices) {
			if (matrices == null) { return null; }
			return matrices.Where(IsField).ToArray();
		}

		public static String GetAssayMatrixTypeName(this assayMatrix assayMatrix) {
			return IsField(assayMatrix) ? "Field" : "Raw";
		}

		public static Boolean IsNumeric(this assayMatrix assayMatrix) {
			return assayMatrix.Type != assayMatrixType.Field;
		}

		public static Boolean IsField(this assayMatrix assayMatrix) {
			return assayMatrix.Type == assayMatrixType.Field;
		}
	}
}
