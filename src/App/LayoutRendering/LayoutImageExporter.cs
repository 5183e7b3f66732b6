/*
 * Looks up one matrix by container and matrix index, builds a single heatmap RenderSettings for
 * it, and writes it through the injected renderer as a PNG and then as an EMF. RenderImages drives
 * the whole sequence. GetMatrix, GetImagePaths, CreateScaleSettings and CreateRenderStyle each
 * feed a piece into that one settings object, and both writers reuse it. File names come from the
 * report's file name plus both indexes. Both files are opened with FileMode.Create, so same-named
 * files are overwritten.
 */
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.LayoutRendering;
using NormeRex.PlugIns.LayoutRendering;
using System;
using System.IO;
using System.Linq;

namespace App.LayoutRendering
{
	/// <summary>
	/// Renders one matrix as a heatmap scaled from its lowest to its highest value and writes it as both PNG and EMF files next to
	/// the report.
	/// </summary>
	internal class LayoutImageExporter
	{
		private readonly ILayoutRenderer _layoutRenderer;

		private readonly Layout _layout;

		private readonly Containers<double> _containers;

		private readonly string _reportPath;

		private ILayoutRenderer LayoutRenderer
		{
			get
			{
				return _layoutRenderer;
			}
		}

		private Layout Layout
		{
			get
			{
				return _layout;
			}
		}

		private Containers<double> Containers
		{
			get
			{
				return _containers;
			}
		}

		private string ReportPath
		{
			get
			{
				return _reportPath;
			}
		}

		/// <summary>
		/// The renderer, layout and containers must be non-null. reportPath is stored unchecked and
		/// is used only to build the output paths.
		/// </summary>
		public LayoutImageExporter(ILayoutRenderer layoutRenderer, Layout layout, Containers<double> containers, string reportPath)
		{
			ILayoutRenderer renderer = layoutRenderer;
			if (layoutRenderer == null)
			{
				throw new ArgumentNullException("layoutRenderer");
			}
			_layoutRenderer = renderer;
			_layout = (layout ?? throw new ArgumentNullException("layout"));
			_containers = (containers ?? throw new ArgumentNullException("containers"));
			_reportPath = reportPath;
		}

		/// <summary>
		/// An invalid index throws before any file is touched. Example: report "C:\out\run.xml"
		/// with indexes 0 and 2 gives base name "run-img0-2" in "C:\out", and
		/// LayoutImagePaths.Generate adds the extensions.
		/// </summary>
		public LayoutImagePaths RenderImages(int containerIndex, int matrixIndex)
		{
			IMatrix<double> data = GetMatrix(containerIndex, matrixIndex);
			LayoutImagePaths imagePaths = GetImagePaths(ReportPath, containerIndex, matrixIndex);
			RenderSettings renderSettings = RenderSettings.Heatmap(Layout, data, containerIndex, CreateScaleSettings(containerIndex, data), CreateRenderStyle());
			WritePng(imagePaths.BitmapPath, renderSettings);
			WriteEmf(imagePaths.VectorPath, renderSettings);
			return imagePaths;
		}

		/// <summary>
		/// The using block disposes the stream even if the renderer throws partway through writing.
		/// </summary>
		private void WritePng(string bitmapPath, RenderSettings renderSettings)
		{
			using (FileStream outputStream = new FileStream(bitmapPath, FileMode.Create))
			{
				LayoutRenderer.WriteAsPng(outputStream, renderSettings);
			}
		}

		private void WriteEmf(string vectorPath, RenderSettings renderSettings)
		{
			using (FileStream outputStream = new FileStream(vectorPath, FileMode.Create))
			{
				LayoutRenderer.WriteAsEmf(outputStream, renderSettings);
			}
		}

		/// <summary>
		/// ElementAtOrDefault returns null for an index outside the sequence, including a negative
		/// one. That null is turned into an ArgumentOutOfRangeException naming whichever index
		/// missed.
		/// </summary>
		private IMatrix<double> GetMatrix(int containerIndex, int matrixIndex)
		{
			Container<double> container = Containers.ElementAtOrDefault(containerIndex);
			if (container == null)
			{
				throw new ArgumentOutOfRangeException("containerIndex");
			}
			return container.ElementAtOrDefault(matrixIndex) ?? throw new ArgumentOutOfRangeException("matrixIndex");
		}

		private LayoutImagePaths GetImagePaths(string reportPath, int containerIndex, int matrixIndex)
		{
			// The container and matrix indexes are joined with a separator, so each pair of indexes
			// gives a distinct file name.
			string outputFileName = string.Format("{0}-img{1}-{2}", Path.GetFileNameWithoutExtension(reportPath), containerIndex, matrixIndex);
			// A null directory, as for a root path, falls back to the process's current working
			// directory.
			string text = Path.GetDirectoryName(reportPath);
			if (text == null)
			{
				text = Directory.GetCurrentDirectory();
			}
			return LayoutImagePaths.Generate(text, outputFileName);
		}

		private NormeRex.Data.HeatmapSettings.HeatmapScaleSettings CreateScaleSettings(int containerIndex, IMatrix<double> data)
		{
			NormeRex.Data.HeatmapSettings.HeatmapScaleSettings heatmapScaleSettings = new NormeRex.Data.HeatmapSettings.HeatmapScaleSettings
			{
				AutoScale = true,
				Function = NormeRex.Data.Xml.MatrixViewHeatMapScaleFunction.Linear
			};
			// AdjustSettings runs after AutoScale and the scale function are set, so the scale is fitted to this
			// matrix's data.
			heatmapScaleSettings.AdjustSettings(data, Layout, containerIndex, false);
			return heatmapScaleSettings;
		}

		private RenderStyle CreateRenderStyle()
		{
			return new RenderStyle
			{
				ShouldTrimImage = true,
				TransparentBackground = false,
				ShouldDrawLegend = true
			};
		}
	}
}
