/*
 * Builds layout renderers that share one layout visual and one grid content size. The constructor
 * takes both and rejects null. Each Create method checks its own data arguments and passes them,
 * together with the shared pair, to a new numeric or string renderer.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.LayoutGrid
{
	public class LayoutRendererFactory
	{
		private readonly ILayoutVisual layoutVisual;
		private readonly LayoutGridManagement.Models.GridContentSize gridContentSize;

		public LayoutRendererFactory(ILayoutVisual layoutVisual, LayoutGridManagement.Models.GridContentSize gridContentSize)
		{
			this.layoutVisual = layoutVisual ?? throw new ArgumentNullException(nameof(layoutVisual));
			this.gridContentSize = gridContentSize ?? throw new ArgumentNullException(nameof(gridContentSize));
		}

		private ILayoutVisual LayoutVisual => layoutVisual;

		private LayoutGridManagement.Models.GridContentSize GridContentSize => gridContentSize;

		/// <summary>
		/// Every argument must be non-null. Each call returns a new NumericLayoutRenderer.
		/// </summary>
		public ILayoutRenderer CreateNumeric(Containers<double> containers, IReadOnlyList<DataPointReference> matrixReferences, IReadOnlyList<MatrixType> matrixTypes)
		{
			if (containers == null) throw new ArgumentNullException(nameof(containers));
			if (matrixReferences == null) throw new ArgumentNullException(nameof(matrixReferences));
			if (matrixTypes == null) throw new ArgumentNullException(nameof(matrixTypes));
			return new NumericLayoutRenderer(LayoutVisual, containers, GridContentSize, matrixReferences, matrixTypes);
		}

		/// <summary>
		/// No matrix types are passed here, unlike the numeric case. Each call returns a new
		/// StringLayoutRenderer.
		/// </summary>
		public ILayoutRenderer CreateField(FieldContainers containers, IReadOnlyList<DataPointReference> matrixReferences)
		{
			if (containers == null) throw new ArgumentNullException(nameof(containers));
			if (matrixReferences == null) throw new ArgumentNullException(nameof(matrixReferences));
			return new StringLayoutRenderer(LayoutVisual, containers, GridContentSize, matrixReferences);
		}
	}
}
