/*
 * Popup view model for a position expression plate grid; its reset calls the grid with no
 * arguments, and its tooltip names the selected container kind.
 */
using NormeRex.Desktop.LayoutGrid;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace LayoutGridPopups
{
    internal class PositionExpressionPopupViewModel : GridPopupViewModel<PositionExpressionPlateControl>
    {
        public PositionExpressionPopupViewModel(PositionExpressionPlateControl grid)
            : base(grid)
        {
			ToolTipText = $"Reset all expressions to defaults for the currently " +
						  $"selected {NormeRex.Data.ContainerNamingHelper.GetContainerName(Grid.UsePlexContainers, false).ToLower()}.";
		}

        protected override void ResetPlatesToDefault()
			=> Grid.ResetPlatesToDefault();
	}
}
