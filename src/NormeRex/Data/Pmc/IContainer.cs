using System.Collections;

namespace NormeRex.Data.Pmc
{
	/// <summary>
	/// An interface to a source container that contains an enumeration of positions.
	/// </summary>
	/// <remarks>
	/// Each position contains zero or more data points. Each point can be
	/// sub-divided into separate data values (such as a set of readings triggered
	/// by a single action, for example a separate wavelength reading, or kinetic
	/// points, and so on -- see <see cref="AssaySetup"/> for more information).
	/// </remarks>
	public interface IContainer : ICollection
	{
		/// <summary>
		/// Returns a single source matrix with the specified OUTPUT index (0,1,2...).
		/// </summary>
		/// <param name="zMatrixIndex">The index of the output matrix.</param>
		/// <returns>An <see cref="IMatrix"/>, in this container, with the specified index.</returns>
		IMatrix this[int zMatrixIndex]
		{
			// Read-only, so callers cannot replace a matrix through this container. The index is
			// the zero-based output index; MatrixConstants.ZUndefinedMatrixIndex (-1) marks a
			// nonexistent output matrix, not a valid slot.
			get;
		}
	}
}
