using System.Collections;
using System.Collections.Generic;

namespace NormeRex.Data.Pmc
{
	/// <summary>
	/// An interface to a collection of source containers. Part of one set of measurement results.
	/// </summary>
	public interface IContainers : ICollection
	{
		/// <summary>
		/// Gets the names of matrices contained in this multi-container. This is overwritten in <see cref="Assays.Studies.StudyContainer"/>
		/// </summary>
		List<string> NamesOfMatrices { get; }

		/// <summary>
		/// The number of matrices in this source container. This is useful for in order to address the matrices by their zero-based index.
		/// </summary>
		int NumMatrices { get; }

		/// <summary>
		/// Returns the source container at the specified position in this collection.
		/// </summary>
		/// <param name="zContainerIndex">zero-based source container index, or its Id or Name</param>
		/// <returns>The <see cref="IContainer"/> which has the specified Id.</returns>
		IContainer this[int zContainerIndex] { get; }
	}
}
