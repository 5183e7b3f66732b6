using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.HeatmapSettings;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.PlateControl;
using NormeRex.Desktop.PlateControl.Enumerations;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    using Layout = NormeRex.Data.Layout.LayoutDetails.Layout;

    /// <summary>
    /// The 3D preview of an endpoint matrix: the plate control (<see cref="PlateControl3D"/>), its wells showing the
    /// values of the selected container and matrix, outlined in their sample type's colour and, in the heatmap view,
    /// filled with the value's colour. Positions are 1-based, as the plate control numbers them.
    /// </summary>
    public class PlateControlMatrixPreview : IMatrixPreview
    {
        private readonly ILog _log;
        private readonly ISandbox _sandbox;
        private readonly SupportedMeasurements _supportedMeasurements;
        private PlateControl3D _control;
        private Layout _layout;
        private KineticScalingType _scalingType;
        private Func<int, int, int, string> _posDescriptionFormatter;
        private Action<LocationType, int> _mouseLeftButtonClickHandler;

        public PlateControlMatrixPreview(SupportedMeasurements supportedMeasurements, ISandbox sandbox, ILog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _sandbox = sandbox ?? throw new ArgumentNullException(nameof(sandbox));
            _supportedMeasurements = supportedMeasurements ??
                    throw new ArgumentNullException(nameof(supportedMeasurements));
        }

        public FrameworkElement PlateControl => _control;

        public void Initialize(LayoutManager layoutManager)
        {
            // Runs once; later calls keep the first control (its mouse events are the plate control's static ones).
            if (_control != null) return;

            _control = new PlateControl3D();
            _control.LocationMouseButtonClick += OnLocationMouseButtonClick;
            SizeChange(layoutManager);
        }

        /// <summary>
        /// Kept for the kinetic wells; the 3D view draws endpoint values only.
        /// </summary>
        public void SetKineticScaleType(KineticScalingType type)
        {
            _scalingType = type;
        }

        public void Render(Layout layout, Containers<double> data, int zContainerIndex, int zMatrixIndex,
            HeatmapScaleSettings settings, bool renderHeatmap)
        {
            _layout = layout;
            if (layout == null || data == null || zContainerIndex < 0 || zContainerIndex >= data.NumContainers ||
                zMatrixIndex < 0 || zMatrixIndex >= data.NumMatrices) return;

            var matrix = data[zContainerIndex][zMatrixIndex] as Matrix1D<double>;
            if (matrix == null)
            {
                _log.Debug("Selected container is empty or its matrix is not an endpoint one.", null);
                return;
            }

            _control.BatchMode = true;
            _control.PositionsAcross = layout.Width;
            _control.PositionsDown = layout.Height;
            _control.PlateControlDataType = PlateControlDataType.Numeric;
            _control.RemoveAllPoints();

            int numPositions = layout.Width * layout.Height;
            for (int i = 0; i < numPositions; i++)
            {
                uint position = (uint)i + 1;
                var sample = layout.GetLayoutPosition(zContainerIndex, i);
                _control.SetOuterColour(position, sample.IsUsed ? GetSampleTypeColour(layout, sample.TypeId) : Colors.Transparent);

                Color inner = Colors.White;
                // Unused wells and wells past the end of the matrix stay empty and white.
                if (sample.IsUsed && i < matrix.NumPositions && matrix[i].Any())
                {
                    double value = matrix[i][0].Value;
                    _control.SetPointNumeric(position, value);
                    if (renderHeatmap && settings != null)
                        inner = ColorsHelper.ConvertColorType(settings.GetTemperature(value));
                }

                _control.SetInnerColour(position, inner);
                var description = _posDescriptionFormatter?.Invoke(zContainerIndex, zMatrixIndex, i);
                if (description != null)
                    _control.SetPosHoverText(position, description);
            }

            _control.BatchMode = false;
            _control.Redraw();
        }

        private static Color GetSampleTypeColour(Layout layout, int typeId)
        {
            var colour = layout.SampleTypes?.FirstOrDefault(type => type.Id == typeId)?.Colour;
            return (string.IsNullOrEmpty(colour) ? null : ColorConverter.ConvertFromString(colour) as Color?) ?? Colors.Black;
        }

        public void SetFlaggedPositions(List<int> flaggedPositions)
        {
            if (_control == null || _layout == null) return;

            // Flagged positions are 1-based, as the plate control's.
            for (int pos = 1; pos <= _layout.NumPositions; pos++)
            {
                _control.SetPosIsFlagged((uint)pos, flaggedPositions.Contains(pos));
            }
        }

        public void Toggle3DView(bool show3DView)
        {
            if (_control == null) return;

            if (show3DView)
                _control.ViewOblique();
            else
                _control.ViewTopWhole();
        }

        public void SetFlashingPositions(List<uint> positions, bool isFlashing)
        {
            if (_control == null) return;

            foreach (uint position in positions.Where(position => position >= 1))
            {
                _control.SetPosIsFlashing(position, isFlashing);
            }
        }

        public void SetDescriptionFormatter(Func<int, int, int, string> posDescriptionFormatter)
        {
            _posDescriptionFormatter = posDescriptionFormatter;
        }

        public void SetMLBClickHandler(Action<LocationType, int> handler)
        {
            _mouseLeftButtonClickHandler = handler;
        }

        /// <summary>
        /// The plate takes the size of the layout manager's current layout (a rack drawn in the rack style).
        /// </summary>
        public void SizeChange(LayoutManager layoutManager)
        {
            var layout = layoutManager.CurrentBaseLayout;
            if (_control == null || layout == null) return;

            _control.IsRackStyle = layout is RackLayout;
            _control.PositionsAcross = layout.Width;
            _control.PositionsDown = layout.Height;
        }

        private void OnLocationMouseButtonClick(MouseButton mouseButton, LocationType locationType, int iData)
        {
            if (mouseButton == MouseButton.Left)
                _mouseLeftButtonClickHandler?.Invoke(locationType, iData);
        }
    }
}
