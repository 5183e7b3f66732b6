/*
 * Renders text-valued one-dimensional matrices as one 'id value' line per filled position,
 * reformatting numeric fields through the same FormatPoint used for numeric matrices.
 */
using System;
using System.Linq;

namespace App
{
	using NormeRex.Data.Pmc;
	using NormeRex.Data.Xml;

	internal class StringMatrixFormatter : MatrixRendererBase<Matrix1D<string>>
	{
		public StringMatrixFormatter(
			ExportContext context, Matrix matrix,
			int matrixIndex) : base(
				context, matrix, matrixIndex)
		{
		}

		protected override string RenderPosition(
			Matrix1D<string> matrix, int positionIndex)
		{
			var position = matrix[positionIndex];
			// Positions without values or with an empty first value produce no line at all, so the
			// output lists only filled positions.
			if (position.Count > 0 && !string.IsNullOrEmpty(position[0].Value))
			{
				string valueText = GetValueText(position);
				return FormatLine(valueText, positionIndex);
			}
			else
			{
				return string.Empty;
			}
		}

		private string GetValueText(Position1D<string> position)
		{
			return Matrix.FieldType == MatrixFieldType.Numeric
				? FormatNumericValue(position)
				: position[0].Value;
		}

		private string FormatNumericValue(Position1D<string> position)
		{
			// The stored text is parsed with the invariant culture, so a value that is not a
			// number throws FormatException here.
			var tempPoint = new Point1D<double>(
				double.Parse(position[0].Value, System.Globalization.CultureInfo.InvariantCulture), false);
			return FormatPoint(tempPoint);
		}

		private string FormatLine(string valueText, int positionIndex)
		{
			return StringConcatFour.Concat(
				GetPositionId(positionIndex), " ", valueText,
				Environment.NewLine);
		}
	}
}
