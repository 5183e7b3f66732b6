/*
 * Draws double-valued containers. On top of the base renderer's inputs it holds a list of
 * MatrixType values, and the numeric container data builder is the only code that uses them. The
 * base Render calls GetContainerDataBuilder on every render, and this class adds nothing else.
 */
using System.Collections.Generic;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Factories;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid
{
	public class NumericLayoutRenderer : LayoutRenderer<double>
	{
		#region Private readonly fields

		private readonly IReadOnlyList<MatrixType> _matrixTypes;

		#endregion

		#region Constructors

		public NumericLayoutRenderer(ILayoutVisual layoutVisual, ContainersBase<double> containers, GridContentSize gridContentSize, IReadOnlyList<DataPointReference> matrixToShow, IReadOnlyList<MatrixType> matrixTypes)
			: base(layoutVisual, containers, gridContentSize, matrixToShow)
		{
			_matrixTypes = matrixTypes;
		}

		#endregion

		#region Private Properties

		private IReadOnlyList<MatrixType> MatrixTypes
		{
			get
			{
				return _matrixTypes;
			}
		}

		#endregion

		#region Protected Methods

		protected override IContainerDataBuilder GetContainerDataBuilder(LayoutGridStyle layoutGridStyle, IStyleProvider styleProvider)
		{
			// Passes the matrix types together with the shared containers, matrix list and content
			// size, plus the style and style provider given to this call.
			return new NumericContainerDataBuilder(Containers, MatrixToShow, MatrixTypes, GridContentSize, layoutGridStyle, styleProvider);
		}

		#endregion
	}
}
