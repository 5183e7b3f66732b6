/*
 * Builds a MatrixFacade for a raw matrix, either from a supplied Matrix definition or from a new
 * one made from the raw matrix's type and field type. Build stores its arguments, checks that the
 * types agree, and then creates the raw facade.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace Assays
{
	internal class RawMatrixBuilder : MatrixDefinitionBuilder
	{
		public RawMatrixBuilder(MatrixCollection collection) : base(collection)
		{
		}

		private RawMatrix Raw { get; set; }

		private Matrix Matrix { get; set; }

		private string CustomName { get; set; }

		protected override string MatrixId => Raw.Id;

		/// <summary>
		/// The raw matrix's own name is used unless NullIfBlank returns null for it, in which case
		/// the optional custom name from Build applies.
		/// </summary>
		protected override string ConfiguredName => NullIfBlank(Raw.Name) ?? CustomName;

		protected override string ConfiguredUnits => Raw.XAxisUnits;

		public MatrixFacade Build(RawMatrix raw, Matrix matrix, string customName = null)
		{
			Raw = raw ?? throw new System.ArgumentNullException(nameof(raw));
			Matrix = matrix;
			CustomName = customName;

			CheckMatrixType();

			return MatrixFacade.CreateRaw(BuildMatrix(), LoadSettings());
		}

		/// <summary>
		/// The check runs only when a definition was supplied. The supplied matrix's type must
		/// equal the raw type after conversion, otherwise Build throws.
		/// </summary>
		private void CheckMatrixType()
		{
			if (Matrix != null)
			{
				if (Matrix.Type != Raw.Type.ToAssayMatrixType())
					throw new System.InvalidOperationException("The specified raw matrix type does not match the matrix definition type.");
			}
		}

		/// <summary>
		/// A supplied definition is cloned rather than used directly.
		/// </summary>
		protected override Matrix CreateMatrix()
		{
			return Matrix?.Clone() ?? new Matrix
			{
				Type = Raw.Type.ToAssayMatrixType(),
				FieldType = Raw.FieldType.ToAssayMatrixFieldType()
			};
		}
	}
}
