/*
 * Chooses which data point references a container shows. It returns every matrix when more than
 * one matrix name exists and no index is given, and otherwise returns one matrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;

namespace NormeRex.Desktop.LayoutGrid
{
	public class LayoutVisualDataSelector<T>
	{
		#region Private Fields

		private readonly IContainers _containers;

		#endregion

		#region Constructors

		public LayoutVisualDataSelector(IContainers containers)
		{
			_containers = containers ?? throw new ArgumentNullException(nameof(containers));
		}

		#endregion

		#region Private Properties

		private IContainers Containers
		{
			get
			{
				return _containers;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// For example, if there are two or more matrix names, NumMatrices is 3 and the index is
		/// null, container 2 yields (2,0), (2,1) and (2,2). A null index with a single name yields
		/// (2,0). Because this is an iterator, the exception is thrown on first enumeration, not on
		/// the call.
		/// </summary>
		public IEnumerable<DataPointReference> SelectData(int zContainerIndex, int? zMatrixIndex = null)
		{
			if (HasSingleViewContainer(zMatrixIndex))
			{
				if (!MatrixComparer(zContainerIndex))
				{
					throw new NotImplementedException("Multiple view is not supported for the current configuration.");
				}

				for (int i = 0; i < Containers.NumMatrices; i++)
				{
					yield return new DataPointReference(zContainerIndex, i);
				}

				yield break;
			}

			yield return new DataPointReference(zContainerIndex, zMatrixIndex.GetValueOrDefault());
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns true if the container holds no Matrix3D&lt;T&gt; entries, or holds exactly
		/// NumMatrices of them with one shared PositionHeight and one shared PositionWidth. For
		/// example, heights 4, 4 and 5 give false.
		/// </summary>
		private bool MatrixComparer(int zContainer)
		{
			var containerMatrices = Containers[zContainer].OfType<Matrix3D<T>>().ToArray();

			if (!containerMatrices.Any())
			{
				return true;
			}

			if (containerMatrices.Length != Containers.NumMatrices)
			{
				return false;
			}

			if (containerMatrices.Select(x => x.PositionHeight).Distinct().Count() > 1 || containerMatrices.Select(x => x.PositionWidth).Distinct().Count() > 1)
			{
				return false;
			}

			return true;
		}

		private bool HasSingleViewContainer(int? zMatrixIndex)
		{
			if (Containers.NamesOfMatrices.Count > 1)
			{
				return zMatrixIndex == null;
			}

			return false;
		}

		#endregion
	}
}
