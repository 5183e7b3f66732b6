/*
 * Renders a report's matrix view as an image and logs its settings. Validate checks that the
 * report's MatrixId names a matrix that is neither Text-field nor Spectral. GetRenderSettings then
 * builds settings for one plate: a heatmap, a plain endpoint table or a kinetic table, chosen by
 * matrix type and colouring. GetRenderSettings and LogSettings index the matrices by MatrixId
 * directly, without the existence check that Validate makes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Charting;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Data.HeatmapSettings;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.LayoutRendering;

namespace NormeRex.Analysis.Core.Generators
{
	public class MatrixViewGenerator : ReportImageItemGeneratorBase
	{
		private readonly MatrixViewReport _reportMatrixView;

		public MatrixViewGenerator(IGeneratorContext generatorContext, MatrixViewReport reportMatrixView) : base(generatorContext, reportMatrixView, false)
		{
			_reportMatrixView = reportMatrixView ?? throw new ArgumentNullException(nameof(reportMatrixView));
		}

		protected override bool Validate(out string errorMessage)
		{
			errorMessage = string.Empty;

			// The id is checked for existence first, so the indexer on the next line only runs for
			// a known id.
			if (GeneratorContext.GetMatrices().Contains(_reportMatrixView.MatrixId))
			{
				var matrix = GeneratorContext.GetMatrices()[_reportMatrixView.MatrixId];
				// Accepted when the field type is not Text and the type is not Spectral; anything
				// else falls through to the error below.
				if (matrix.FieldType != MatrixFieldType.Text && matrix.Type != MatrixType.Spectral)
					return true;
				errorMessage = "The specified matrix is not of Endpoint or Kinetic type";
			}
			else
			{
				// When the id is missing, the message depends only on whether any Endpoint-type
				// matrix exists.
				errorMessage = GeneratorContext.GetMatrices().Any(m => m.Type == MatrixType.Endpoint)
				? "The specified matrix does not exist"
					: "There are no endpoint or kinetic matrices available";
			}

			return false;
		}

		protected override RenderSettings GetRenderSettings(int zContainerNum)
		{
			var matrix = GeneratorContext.GetMatrices()[_reportMatrixView.MatrixId];
			var data = GeneratorContext.GetProcessorData().GetMatrix(matrix, zContainerNum);
			var settings = matrix.NumericalFormatting;
			var style = CreateStyle(settings.Convert());
			// zContainerNum is a plate index; the layout maps it to the container index that the
			// renderers expect.
			var containerIndex = GeneratorContext.GetLayout().GetContainerIndexByPlateIndex(zContainerNum);

			switch (matrix.Type)
			{
				case MatrixType.Endpoint:
				case MatrixType.Heatmap:
					// Any colouring other than NoColour produces a heatmap for Endpoint and
					// Heatmap matrices.
					return _reportMatrixView.Colouring != MatrixViewReportColouring.NoColour ? 
						GenerateHeatmapSettings(data, containerIndex, style) : // Endpoint Heatmap
						RenderSettings.EndpointMatrix(GeneratorContext.GetLayout(), data, containerIndex, style); // Endpoint standard table
				case MatrixType.Kinetics:
				case MatrixType.KineticHeatmap:
				case MatrixType.KineticWithFCS:
					// Kinetic matrices label positions by timepoint instead of the default set in
					// CreateStyle.
					style.PositionType = PositionType.Timepoint;
					return RenderSettings.KineticMatrix(GeneratorContext.GetLayout(), data, containerIndex, style);
				default:
					// Matrix types not listed above, such as Spectral, end here; Validate has
					// already rejected Spectral.
					throw new NotImplementedException(string.Format("MatrixView report element does not support '{0}' type.", matrix.Type));
			}
		}

		private RenderSettings GenerateHeatmapSettings(IMatrix<double> data, int containerIndex, RenderStyle style)
		{
			var scaleSettings = GenerateScaleSettings(data, containerIndex);
			// This overrides the legend flag that CreateStyle sets to true, so the legend follows
			// the report's scale option.
			style.ShouldDrawLegend = _reportMatrixView.HeatmapShowScale;
			return RenderSettings.Heatmap(GeneratorContext.GetLayout(), data, containerIndex, scaleSettings, style);
		}

		private HeatmapScaleSettings GenerateScaleSettings(IMatrix<double> data, int containerIndex)
		{
			var scaleSettings = new HeatmapScaleSettings
			{
				AutoScale = true,
				Function = _reportMatrixView.HeatmapScaleFunction,
			};
			// AdjustSettings runs first, with AutoScale on. Manual bounds are assigned afterwards,
			// so a non-automatic scale replaces whatever minimum and maximum the adjustment
			// produced.
			scaleSettings.AdjustSettings(data, GeneratorContext.GetLayout(), containerIndex, false);
			if (!_reportMatrixView.HeatmapScaleAutomatic)
			{
				scaleSettings.Minimum = _reportMatrixView.HeatmapMin;
				scaleSettings.Maximum = _reportMatrixView.HeatmapMax;
			}

			return scaleSettings;
		}

		/// <summary>
		/// Shared defaults for every matrix type; GetRenderSettings mutates the returned style per
		/// branch.
		/// </summary>
		private RenderStyle CreateStyle(NumericalFormatting settings)
		{
			return new RenderStyle(ReportHelpers.GetImageSize(_reportMatrixView))
			{
				NumericalFormatting = settings,
				ShouldDrawLegend = true,
				LayoutBorderThickness = 1,
				TransparentBackground = false,
				ShouldTrimImage = true,
				UsePositionHeaders = true
			};
		}

		protected override void LogSettings()
		{
			var matrix = GeneratorContext.GetMatrices()[_reportMatrixView.MatrixId];
			var logger = LogSummary("Matrix View Settings");

			foreach(var s in GetLogSettings(matrix))
				logger.Write(s);
		}

		/// <summary>
		/// Lazily yields one log line per setting, in display order.
		/// </summary>
		IEnumerable<string> GetLogSettings(IMatrixFacade matrix)
		{
			yield return "Matrix: " + FormatSettingStringValue(matrix.Name);
			yield return $"Colouring: {_reportMatrixView.Colouring}";
			// An unspecified size is logged as Default.
			yield return $"Size: {(_reportMatrixView.SizeSpecified ? _reportMatrixView.Size : LayoutSize.Default)}";
			// The custom dimensions are logged whenever Size is Custom, even when SizeSpecified is
			// false.
			if (_reportMatrixView.Size == LayoutSize.Custom)
			{
				yield return $"Size Custom Units: {_reportMatrixView.SizeCustomUnits}";
				yield return $"Size Custom Width: {_reportMatrixView.SizeCustomWidth}";
				yield return $"Size Custom Height: {_reportMatrixView.SizeCustomHeight}";
			}
			// Heatmap lines are written only for Heatmap colouring, although rendering uses a
			// heatmap for any colouring except NoColour.
			if (_reportMatrixView.Colouring == MatrixViewReportColouring.Heatmap)
			{
				yield return $"Heatmap Scale Automatic: {_reportMatrixView.HeatmapScaleAutomatic}";
				if (!_reportMatrixView.HeatmapScaleAutomatic)
				{
					yield return $"Heatmap Minimum: {_reportMatrixView.HeatmapMin}";
					yield return $"Heatmap Maximum: {_reportMatrixView.HeatmapMax}";
				}
				yield return $"Heatmap Scale Key: {_reportMatrixView.HeatmapShowScale}";
				yield return $"Heatmap Scale Function: {_reportMatrixView.HeatmapScaleFunction}";
			}
		}
	}
}
