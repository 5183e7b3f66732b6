/*
 * Popup view model for a parameter layout grid; its reset reads the current containers from a
 * caller-supplied getter each time the reset runs.
 */
using NormeRex.Desktop.LayoutGrid;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace LayoutGridPopups
{
    internal class ParamLayoutPopupViewModel : GridPopupViewModel<ParamLayoutControl>
    {
        public ParamLayoutPopupViewModel(ParamLayoutControl grid,
										Func<NormeRex.Data.Pmc.Containers<double>> containersGetter)
            : base(grid)
        {
			mContainersGetter = containersGetter;

			// The container kind in the tooltip comes from the grid's UsePlexContainers flag and
			// is lowercased.
			ToolTipText = $"Reset all Doses to defaults for the currently " +
						  $"selected {NormeRex.Data.ContainerNamingHelper.GetContainerName(Grid.UsePlexContainers, false).ToLower()}.";
		}

        /// <summary>
        /// If the getter is null, the grid's reset receives null.
        /// </summary>
        protected override void ResetPlatesToDefault()
            => Grid.ResetPlatesToDefault(mContainersGetter?.Invoke());


        private readonly Func<NormeRex.Data.Pmc.Containers<double>> mContainersGetter;
    }
}
