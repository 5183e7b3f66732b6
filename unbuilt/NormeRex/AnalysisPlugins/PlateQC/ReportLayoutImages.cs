/*
 * Renders one container matrix as a heatmap and writes it both as a PNG bitmap and as an EMF
 * vector file beside the report. Generate looks up the matrix, derives the two output paths from
 * the report path and the indices, and builds heatmap render settings with an automatic continuous
 * scale and a fixed style. It then writes both files through the supplied renderer and returns
 * their paths.
 */
using System;
using System.IO;
using System.Linq;
using NormeRex.Data.HeatmapSettings;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.LayoutRendering;
using NormeRex.PlugIns.LayoutRendering;

namespace NormeRex.AnalysisPlugins.PlateQC
{
    class ReportLayoutImages
    {
        ILayoutRenderer LayoutRenderer { get; }
        Layout Layout { get; }
        Containers<double> Containers { get; }
        string ReportPath { get; }

        public ReportLayoutImages(ILayoutRenderer layoutRenderer, Layout layout, Containers<double> containers, string reportPath)
        {
            // The renderer, layout and containers are required; reportPath is not checked here.
            LayoutRenderer = layoutRenderer ?? throw new ArgumentNullException(nameof(layoutRenderer));
            Layout = layout ?? throw new ArgumentNullException(nameof(layout));
            Containers = containers ?? throw new ArgumentNullException(nameof(containers));
            ReportPath = reportPath;
        }


        public LayoutImagePaths Generate(int containerIndex, int matrixIndex)
        {
            var matrix = GetMatrix(containerIndex, matrixIndex);
            var imagePaths = GetImagePaths(ReportPath, containerIndex, matrixIndex);
            var renderSettings = RenderSettings.Heatmap(
                Layout,
                matrix,
                containerIndex,
                GetHeatmapScaleSettings(containerIndex, matrix),
                GetRenderStyle());

            // Both files come from the same settings, so the bitmap and vector images show the
            // same content.
            SaveAsPng(imagePaths.BitmapPath, renderSettings);
            SaveAsEmf(imagePaths.VectorPath, renderSettings);

            return imagePaths;
        }

        private void SaveAsPng(string bitmapPath, RenderSettings renderSettings)
        {
            // FileMode.Create replaces any existing file of the same name, so running the report
            // again overwrites its images.
            using (var fs = new FileStream(bitmapPath, FileMode.Create))
                LayoutRenderer.WriteAsPng(fs, renderSettings);
        }

        private void SaveAsEmf(string vectorPath, RenderSettings renderSettings)
        {
            using (var fs = new FileStream(vectorPath, FileMode.Create))
                LayoutRenderer.WriteAsEmf(fs, renderSettings);
        }

        private IMatrix<double> GetMatrix(int containerIndex, int matrixIndex)
        {
            // ElementAtOrDefault yields null for an out-of-range index, including a negative one,
            // and that null becomes an ArgumentOutOfRangeException naming the bad argument.
            var container = Containers.ElementAtOrDefault(containerIndex) ?? throw new ArgumentOutOfRangeException(nameof(containerIndex));
            var matrix = container.ElementAtOrDefault(matrixIndex) ?? throw new ArgumentOutOfRangeException(nameof(matrixIndex));
            return matrix;
        }

        private LayoutImagePaths GetImagePaths(string reportPath, int containerIndex, int matrixIndex)
        {
            // Indices are joined with a separator, so container 1 matrix 11 and container 11
            // matrix 1 give distinct names.
            var outFileName = $"{Path.GetFileNameWithoutExtension(reportPath)}-img{containerIndex}-{matrixIndex}";
            // Example: report path out/plate.pdf with container 0 and matrix 2 gives the base name
            // plate-img0-2 in folder out. When GetDirectoryName returns null, the current
            // directory is used.
            return LayoutImagePaths.Generate(Path.GetDirectoryName(reportPath) ?? Directory.GetCurrentDirectory(), outFileName);
        }


        private HeatmapScaleSettings GetHeatmapScaleSettings(int containerIndex, IMatrix<double> matrix)
        {
            var heatmapScaleSettings = new HeatmapScaleSettings { AutoScale = true, Function = MatrixViewHeatMapScaleFunction.Continuous };
            // AdjustSettings runs after AutoScale and Function are set, and it receives the
            // matrix, the layout and the container index.
            heatmapScaleSettings.AdjustSettings(matrix, Layout, containerIndex);
            return heatmapScaleSettings;
        }

        private RenderStyle GetRenderStyle()
        {
            // The image is trimmed, drawn on an opaque background, and includes a legend.
            return new RenderStyle { ShouldTrimImage = true, TransparentBackground = false, ShouldDrawLegend = true };
        }
    }
}
