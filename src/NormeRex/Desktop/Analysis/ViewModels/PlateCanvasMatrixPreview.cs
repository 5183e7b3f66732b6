/*
 * Adapts a PlateCanvas control to IMatrixPreview by feeding it a layout, container data and a
 * per-position brush map built from heatmap settings. Initialize must run first. It creates the
 * control, subscribes to its mouse events and caches the layout and containers that SizeChange and
 * SetFlaggedPositions later read. Render pushes formatting, indices, mode and colours into the
 * control. Mouse-over and left-click events are routed back to the callbacks registered through
 * the setters, with one-based position numbers outside and zero-based indexes on the control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.HeatmapSettings;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.PlateCanvas;
using NormeRex.Desktop.PlateControl.Enumerations;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    using Layout = NormeRex.Data.Layout.LayoutDetails.Layout;
	public class PlateCanvasMatrixPreview : IMatrixPreview
	{
		private readonly ILog _log;
		private readonly SupportedMeasurements _supportedMeasurements;
		private PlateCanvas.PlateCanvas _control;
		private Layout _layout;
		private Containers<double> _containers;
		private Func<int, int, int, string> _posDescriptionFormatter;
		private Action<LocationType, int> _mouseLeftButtonClickHandler;

		public PlateCanvasMatrixPreview(SupportedMeasurements supportedMeasurements, ILog log)
		{
			_log = log ?? throw new ArgumentNullException(nameof(log));
			_supportedMeasurements = supportedMeasurements ??
					throw new ArgumentNullException(nameof(supportedMeasurements));
		}

		private ILog Log => _log;

		public FrameworkElement PlateControl => _control;

		/// <summary>
		/// Only the first call does anything. Later calls keep the existing control and cached
		/// state even if the manager's layout has changed.
		/// </summary>
		public void Initialize(LayoutManager layoutManager)
		{
			if (_control == null)
			{
				_control = new PlateCanvas.PlateCanvas();
				_control.MouseOverCanvas += OnMouseOverCanvas;
				_control.MouseLeftButtonClick += OnMouseLeftButtonClicked;
				_control.Layout = _layout = layoutManager.CurrentLayout;
				_control.Containers = _containers = layoutManager.ActiveContainerCollection;
			}
		}

		public void SetKineticScaleType(KineticScalingType type)
		{
			_control.ScalingType = type;
		}

		/// <summary>
		/// When data is given but the chosen container or matrix is null, it returns without
		/// touching the control, so the previous picture stays. Null data still goes through, and
		/// Build then yields an empty map.
		/// </summary>
		public void Render(Layout layout, Containers<double> data, int zContainerIndex, int zMatrixIndex, HeatmapScaleSettings settings, bool renderHeatmap)
		{
			if (data != null)
			{
				Container<double> container = data[zContainerIndex];
				if (container == null) return;
				IMatrix<double> matrix = container[zMatrixIndex];
				if (matrix == null) return;
			}

			_control.NumberFormatting = GetNumberFormatting(zMatrixIndex);
			_control.Layout = _layout = layout;
			_control.Containers = _containers = data;
			_control.Measurements = _supportedMeasurements;
			_control.ContainerIndex = zContainerIndex;
			_control.MatrixIndex = zMatrixIndex;
			_control.IsInHeatmapMode = renderHeatmap;
			_control.LayoutHeatmap = Build(layout, data, zContainerIndex, zMatrixIndex, settings);
		}

		/// <summary>
		/// Falls back to automatic formatting with precision 6 when the index is past the supported
		/// matrices or that matrix has no formatting.
		/// </summary>
		private MatrixNumericalFormatting GetNumberFormatting(int matrixIndex)
		{
			var matrix = _supportedMeasurements.Matrices.ElementAtOrDefault(matrixIndex);
			var result = matrix?.NumericalFormatting;
			if (result == null)
			{
				result = new MatrixNumericalFormatting
				{
					Type = MatrixNumericalFormattingType.Automatic,
					Precision = 6
				};
			}

			return result;
		}

		/// <summary>
		/// Maps each zero-based position to a brush. Unused or valueless positions are white;
		/// others take the heatmap colour of their first value. Bad indices or missing inputs give
		/// an empty map, while a matrix that is not Matrix1D gives null.
		/// </summary>
		private Dictionary<int, Brush> Build(Layout layout, Containers<double> containers,
				int containerZ, int matrixZ, HeatmapScaleSettings heatmapSettings)
		{
			var canvasColors = new Dictionary<int, Brush>();

			if (containers == null || containerZ < 0 || containerZ >= containers.NumContainers ||
					matrixZ < 0 || matrixZ >= containers.NumMatrices || layout == null || heatmapSettings == null)
			{
				return canvasColors;
			}

			Matrix1D<double> matrix = containers[containerZ][matrixZ] as Matrix1D<double>;

			if (matrix == null)
			{
				Log.Debug("Selected container is empty or its first matrix type is not supported.", null);
				return null;
			}

			// For example, a 12 by 8 layout gives 96 positions; any position at or beyond the
			// matrix's NumPositions stays white.
			int numPositions = layout.Width * layout.Height;

			for (int i = 0; i < numPositions; i++)
			{
				Brush background = Brushes.White;

				if (!layout.GetLayoutPosition(containerZ, i).IsUsed)
				{
					canvasColors[i] = background;
					continue;
				}

				if (i < matrix.NumPositions)
				{
					var pos = matrix[i];
					background = pos.Any()
							? new SolidColorBrush(ColorsHelper.ConvertColorType(heatmapSettings.GetTemperature(pos[0].Value)))
							: Brushes.White;
				}

				canvasColors[i] = background;
			}

			return canvasColors;
		}

		/// <summary>
		/// Walks one-based positions 1 to NumPositions, setting every position's flag to true or
		/// false, so position 1 maps to control index 0. It reads _layout, so Initialize or Render
		/// must have run.
		/// </summary>
		public void SetFlaggedPositions(List<int> flaggedPositions)
		{
			for (int pos = 1; pos <= _layout.NumPositions; pos++)
			{
				var isFlagged = flaggedPositions.Contains(pos);
				_control.SetPositionIsFlagged(pos - 1, isFlagged);
			}
		}

		public void Toggle3DView(bool show3DView)
		{
		}

		public void SetFlashingPositions(List<uint> positions, bool isFlashing)
		{
			// Only listed positions change; each value has one subtracted, so 1 becomes control
			// index 0.
			foreach (uint zeroBasedPos in positions)
			{
				_control.SetPositionIsFlashing((int)zeroBasedPos - 1, isFlashing);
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
		/// Resets the canvas only when the position count changed, for example from 96 to 384, but
		/// always refreshes the cached layout and containers.
		/// </summary>
		public void SizeChange(LayoutManager layoutManager)
		{
			if (layoutManager.ActiveContainerCollection.NumPositions != _containers.NumPositions)
			{
				ExecuteInControlsThread(() =>
				{
					_control.ResetCanvas();
				});
			}

			_layout = layoutManager.CurrentLayout;
			_containers = layoutManager.ActiveContainerCollection;
		}

		private void OnMouseLeftButtonClicked(object sender, MouseOverCanvasEventArgs args)
		{
			// The control reports zero-based positions and the handler receives them one-based, so
			// 0 becomes 1.
			_mouseLeftButtonClickHandler?.Invoke(args.LocationType, args.Position + 1);
		}

		private void OnMouseOverCanvas(object sender, MouseOverCanvasEventArgs args)
		{
			// The formatter receives the zero-based position with the control's current container
			// and matrix indexes. Off a position, the tip is cleared.
			_control.CanvasTip = args.LocationType == LocationType.Position
					? _posDescriptionFormatter?.Invoke(_control.ContainerIndex, _control.MatrixIndex, args.Position)
					: null;
		}

		public KineticScalingType GetScalingType()
		{
			return _control.ScalingType;
		}

		/// <summary>
		/// Runs directly on the dispatcher thread. Otherwise Invoke blocks until done, or
		/// BeginInvoke queues when invokeAsync is set. With no control, nothing runs.
		/// </summary>
		private void ExecuteInControlsThread(Action action, bool invokeAsync = false)
		{
			var isUiThread = Thread.CurrentThread == _control?.Dispatcher.Thread;

			if (isUiThread)
			{
				action?.Invoke();
			}
			else
			{
				if (invokeAsync)
				{
					_control?.Dispatcher.BeginInvoke(action);
				}
				else
				{
					_control?.Dispatcher.Invoke(action);
				}
			}
		}
	}
}
