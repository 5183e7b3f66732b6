/*
 * Draws string-valued containers; it adds no state to the base renderer and only supplies the
 * string container data builder.
 */
using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Factories;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;
using System.Collections.Generic;

namespace NormeRex.Desktop.LayoutGrid
{
	public class StringLayoutRenderer : LayoutRenderer<string>
	{
		#region Constructors

		public StringLayoutRenderer(ILayoutVisual layoutVisual, ContainersBase<string> containers, GridContentSize gridContentSize, IReadOnlyList<DataPointReference> matrixToShow)
			: base(layoutVisual, containers, gridContentSize, matrixToShow)
		{
		}

		#endregion

		#region Protected Methods

		protected override IContainerDataBuilder GetContainerDataBuilder(LayoutGridStyle layoutGridStyle, IStyleProvider styleProvider)
		{
			// Takes the same inputs as the numeric builder except the matrix types, which this
			// builder is not given.
			return new StringContainerDataBuilder(Containers, MatrixToShow, GridContentSize, layoutGridStyle, styleProvider);
		}

		#endregion
	}
}
