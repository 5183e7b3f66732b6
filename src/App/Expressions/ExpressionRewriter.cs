/*
 * Defines a chain of descriptors whose fields cannot change after construction. A field position
 * is a matrix index plus a numeric flag. A reference adds a container index, and each further
 * class adds an expression string and then layout sample information. Each level's constructors
 * forward to the level below. The constructors that take another instance plus a container index
 * copy every other value and replace only the container index, so a descriptor is re-pointed at a
 * different container by building a new object rather than by changing one.
 */
namespace App.Expressions
{
	using NormeRex.Data.Layout;

	internal class FieldDescriptor
	{
		#region Constructors and Destructor

		public FieldDescriptor(int uMatrixIndex = 0, bool isNumericField = false)
		{
			this.uMatrixIndex = uMatrixIndex;
			this.isNumericField = isNumericField;
		}
		#endregion // Constructors and Destructor

		#region Instance properties
		public int UMatrixIndex
		{
			get { return uMatrixIndex; }
		}

		public bool IsNumericField
		{
			get { return isNumericField; }
		}
		#endregion // Instance properties

		#region Instance fields
		private readonly int uMatrixIndex;
		private readonly bool isNumericField;
		#endregion // Instance fields
	}

	internal class MatrixReference : FieldDescriptor
	{
		#region Constructors and Destructor

		/// <summary>
		/// Every argument is optional, so a default-constructed reference has container 0 and
		/// matrix 0 and is not top level.
		/// </summary>
		public MatrixReference(int uContainerIndex = 0, int uMatrixIndex = 0, bool isNumericField = false)
			: base(uMatrixIndex, isNumericField)
		{
			this.uContainerIndex = uContainerIndex;
		}

		/// <summary>
		/// Lifts a plain field descriptor into a reference by attaching it to the given container.
		/// </summary>
		public MatrixReference(int uContainerIndex, FieldDescriptor field)
			: this(uContainerIndex, field.UMatrixIndex, field.IsNumericField)
		{
		}

		public MatrixReference(MatrixReference scp)
			: this(scp.UContainerIndex, scp.UMatrixIndex, scp.IsNumericField)
		{
		}

		/// <summary>
		/// Copies scp but swaps its container; for example, scp with container 3, matrix 7 and
		/// numeric true, given 5, yields container 5, matrix 7, numeric true.
		/// </summary>
		public MatrixReference(MatrixReference scp, int uContainerIndex)
			: this(uContainerIndex, scp.UMatrixIndex, scp.IsNumericField)
		{
		}
		#endregion // Constructors and Destructor

		#region Instance properties
		public int UContainerIndex
		{
			get { return uContainerIndex; }
		}

		/// <summary>
		/// True only when the container index is exactly -1, which callers must pass explicitly
		/// because the default is 0.
		/// </summary>
		public bool IsTopLevel
		{
			get { return UContainerIndex == -1; }
		}

		#endregion // Instance properties

		#region Instance fields
		private readonly int uContainerIndex;
		#endregion // Instance fields
	}

	internal class NamedExpression : MatrixReference
	{
		#region Constructors and Destructor

		public NamedExpression(string expression, int uContainerIndex = 0, int uMatrixIndex = 0, bool isNumericField = false)
			: this(expression, new MatrixReference(uContainerIndex, uMatrixIndex, isNumericField))
		{
		}

		public NamedExpression(string expression, MatrixReference scp)
			: base(scp)
		{
			this.expression = expression;
		}

		/// <summary>
		/// Keeps other's expression, matrix index and numeric flag, and changes only the container.
		/// </summary>
		public NamedExpression(NamedExpression other, int uContainerIndex)
			: this(other.Expression, uContainerIndex, other.UMatrixIndex, other.IsNumericField)
		{
		}

		#endregion // Constructors and Destructor

		#region Instance properties

		public string Expression
		{
			get { return expression; }
		}
		#endregion // Instance properties

		#region Instance fields
		private readonly string expression;
		#endregion // Instance fields
	}

	internal class SampleExpression : NamedExpression
	{
		#region Constructors and Destructor

		public SampleExpression(string expression, LayoutDetails.SampleInfo sampleInfo, MatrixReference scp)
			: base(expression, scp)
		{
			this.sampleInfo = sampleInfo;
		}

		/// <summary>
		/// Carries the expression and sample info over from other and places the copy in the given
		/// container through the MatrixReference re-pointing constructor.
		/// </summary>
		public SampleExpression(SampleExpression other, int uContainerIndex)
			: this(other.Expression, other.SampleInfo, new MatrixReference(other, uContainerIndex))
		{
		}
		#endregion // Constructors and Destructor

		#region Instance properties
		public LayoutDetails.SampleInfo SampleInfo
		{
			get { return sampleInfo; }
		}
		#endregion // Instance properties

		#region Instance fields
		private readonly LayoutDetails.SampleInfo sampleInfo;
		#endregion // Instance fields
	}
}
