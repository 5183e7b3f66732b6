/*
 * Defines a matrix preview exposing a plate control element that shows double-valued container
 * data. Render takes a layout, the data, z-container and z-matrix indexes and heatmap settings;
 * other members set flagged or flashing positions, 3D view, kinetic scaling, position descriptions
 * and a click handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using NormeRex.Data;
using NormeRex.Data.HeatmapSettings;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.PlateControl.Enumerations;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    using Layout = NormeRex.Data.Layout.LayoutDetails.Layout;
    public interface IMatrixPreview
    {
        FrameworkElement PlateControl { get; }
        void Initialize(LayoutManager layoutManager);
        void SetKineticScaleType(KineticScalingType type);
        void Render(Layout layout, Containers<double> data, int zContainerIndex, int zMatrixIndex, HeatmapScaleSettings settings, bool renderHeatmap);
        void SetFlaggedPositions(List<int> flaggedPositions);
        void Toggle3DView(bool show3DView);
        void SetFlashingPositions(List<uint> positions, bool isFlashing);
        /// <summary>
        /// The formatter maps three int arguments to a position description string.
        /// </summary>
        void SetDescriptionFormatter(Func<int, int, int, string> posDescriptionFormatter);
        void SetMLBClickHandler(Action<LocationType, int> handler);
        void SizeChange(LayoutManager layoutManager);
    }
}
