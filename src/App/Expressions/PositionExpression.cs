/*
 * Adds a position index to a named expression. Each constructor ends in the int overload, which
 * wraps the given reference in a new MatrixReference before passing it to the base.
 */
namespace App.Expressions
{
	internal class PositionExpression : NamedExpression
	{
		#region Constructors and Destructor
		/// <summary>
		/// The uint is cast to int, so in an unchecked context a value above int.MaxValue becomes
		/// negative.
		/// </summary>
		public PositionExpression(string expression, uint uPositionIndex, MatrixReference scp)
			: this(expression, (int)uPositionIndex, scp)
		{
		}

		public PositionExpression(string expression, int uPositionIndex, MatrixReference scp)
			: base(expression, new MatrixReference(scp))
		{
			this.uPositionIndex = uPositionIndex;
		}

		public PositionExpression(PositionExpression token)
			: this(token.Expression, token.UPositionIndex, token)
		{
		}

		/// <summary>
		/// Same expression and position, placed in a different container.
		/// </summary>
		public PositionExpression(PositionExpression token, int uContainerIndex)
			: this(token.Expression, token.UPositionIndex, new MatrixReference(token, uContainerIndex))
		{
		}

		#endregion // Constructors and Destructor

		#region Instance properties

		public int UPositionIndex
		{
			get { return uPositionIndex; }
		}
		#endregion // Instance properties

		#region Instance fields
		private readonly int uPositionIndex;
		#endregion // Instance fields
	}
}
