namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using NormeRex.Data.HeatmapSettings;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.LayoutRendering;
    using NormeRex.PlugIns.LayoutRendering;
    using Xunit;

    /// <summary>
    /// The renderers size images by the screen's resolution (a Graphics of the screen), which Mono's
    /// System.Drawing takes from an X display: without one, a virtual X server (Xvfb) is started for these tests.
    /// </summary>
    public sealed class XDisplayFixture : IDisposable
    {
        private readonly Process _server;

        public XDisplayFixture()
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"))) { return; }

            var number = Enumerable.Range(90, 100).First(n => !File.Exists($"/tmp/.X{n}-lock") && !File.Exists($"/tmp/.X11-unix/X{n}"));
            _server = Process.Start(new ProcessStartInfo("Xvfb", $":{number} -nolisten tcp -screen 0 640x480x24")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
            });
            _server.ErrorDataReceived += (s, e) => { };
            _server.BeginErrorReadLine();
            _server.BeginOutputReadLine();
            for (var i = 0; i < 100 && !File.Exists($"/tmp/.X11-unix/X{number}"); i++) { Thread.Sleep(50); }
            Environment.SetEnvironmentVariable("DISPLAY", $":{number}");
            // System.Drawing keeps its display connection: the server stays until the test process ends
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
        }

        public void Dispose()
        {
        }

        private void Stop()
        {
            // SIGTERM lets the server remove its lock and socket files
            if (!_server.HasExited) { Process.Start("kill", $"-TERM {_server.Id}")?.WaitForExit(); }
            if (!_server.WaitForExit(5000)) { _server.Kill(); }
            _server.Dispose();
        }
    }

    public class LayoutRenderingTests : IClassFixture<XDisplayFixture>
    {
        // A 3 x 2 plate: Standard 1, Standard 1, Sample 1 / Sample 2, unused, Standard 2 (type 1 is the unused type)
        private static readonly SampleType[] Types =
        {
            new SampleType { Id = 1, Name = "Unused", Colour = "White" },
            new SampleType { Id = 2, Name = "Standard", Colour = "Red" },
            new SampleType { Id = 3, Name = "Sample", Colour = "Blue" },
        };

        private static LayoutDetails.Layout Plate() => new LayoutDetails.Layout(Types, 3, 2, new[]
        {
            new LayoutDetails.Container(new[]
            {
                new LayoutDetails.SampleInfo(2, 1), new LayoutDetails.SampleInfo(2, 1), new LayoutDetails.SampleInfo(3, 1),
                new LayoutDetails.SampleInfo(3, 2), new LayoutDetails.SampleInfo(1, 0), new LayoutDetails.SampleInfo(2, 2),
            }),
        });

        // 400 x 300 px with headers (a 4 x 3 grid) and the 5 px border: cells of min(395 / 4, 292.5 / 3) = 97.5 px, the
        // grid centred by (2.5, 1.25) and drawn half a border in, so cell (row, column) starts at (5 + c * 97.5, 3.75 + r * 97.5)
        private static RenderStyle Style(PositionType positionType) =>
            new RenderStyle(new ImageSize(400, 300, SizeUnits.px)) { PositionType = positionType, TransparentBackground = false };

        private static Color At(Bitmap bitmap, int row, int column, int dx, int dy) =>
            bitmap.GetPixel((int)(5 + column * 97.5f + dx), (int)(3.75f + row * 97.5f + dy));

        private static Color CellCorner(Bitmap bitmap, int row, int column) => At(bitmap, row, column, 6, 6);

        private static Color CellMiddleLeft(Bitmap bitmap, int row, int column) => At(bitmap, row, column, 15, 48);

        private static ILayoutRenderer RegisteredRenderer()
        {
            // as NormeRexDesktopContainer registers it
            var container = new DependencyContainer();
            container.RegisterSingleton<ILayoutRenderer, RenderFacade>();
            return container.Resolve<ILayoutRenderer>();
        }

        private static Matrix1D<double> Values(params double[] values) =>
            new Matrix1D<double>(values.Select(v => new Position1D<double>(v)));

        private static void AssertColor(Color expected, Color actual) =>
            Assert.Equal((expected.R, expected.G, expected.B), (actual.R, actual.G, actual.B));

        [Fact]
        public void LayoutIsDrawnThroughTheRegisteredRendererInItsSampleTypesColours()
        {
            using (var bitmap = RegisteredRenderer().GenerateBitmap(RenderSettings.Layout(Plate(), 0, Style(PositionType.Square))))
            {
                Assert.Equal(new Size(400, 300), bitmap.Size);
                AssertColor(Color.Red, CellCorner(bitmap, 1, 1));
                AssertColor(Color.Blue, CellCorner(bitmap, 1, 3));
                AssertColor(Color.Blue, CellCorner(bitmap, 2, 1));
                AssertColor(Color.White, CellCorner(bitmap, 2, 2));
                AssertColor(Color.Red, CellCorner(bitmap, 2, 3));
            }
        }

        [Fact]
        public void HeatmapCellsRunFromGreenThroughYellowToRedAndUnusedPositionsStayWhite()
        {
            var scale = new HeatmapScaleSettings { Maximum = 10 };
            var style = Style(PositionType.Square);
            style.NumericalFormatting = new NumericalFormatting { Type = NumericalFormattingType.DecimalPlaces, Precision = 2 };
            var settings = RenderSettings.Heatmap(Plate(), Values(0, 5, 10, 2.5, 7, 12), 0, scale, style);

            using (var bitmap = RegisteredRenderer().GenerateBitmap(settings))
            {
                Assert.Equal(new Size(400, 300), bitmap.Size);
                AssertColor(Color.Green, CellCorner(bitmap, 1, 1));
                AssertColor(Color.Yellow, CellCorner(bitmap, 1, 2));
                AssertColor(Color.Red, CellCorner(bitmap, 1, 3));
                AssertColor(Color.FromArgb(127, 191, 0), CellCorner(bitmap, 2, 1));
                AssertColor(Color.White, CellCorner(bitmap, 2, 2));
                // above the scale's maximum: red
                AssertColor(Color.Red, CellCorner(bitmap, 2, 3));
            }
        }

        [Fact]
        public void HeatmapScaleOfASingleValueGivesThatValueTheScalesFirstColour()
        {
            var scale = new HeatmapScaleSettings { Minimum = 5, Maximum = 5 };

            AssertColor(Color.Green, scale.GetTemperature(5));
        }

        [Fact]
        public void TrimmedHeatmapAddsItsLegendBandScaledToTheGridWidth()
        {
            var style = Style(PositionType.Square);
            style.ShouldTrimImage = true;
            style.ShouldDrawLegend = true;
            var settings = RenderSettings.Heatmap(Plate(), Values(0, 5, 10, 2.5, 7, 12), 0, new HeatmapScaleSettings { Maximum = 10 }, style);

            using (var bitmap = RegisteredRenderer().GenerateBitmap(settings))
            {
                // grid 390 x 292.5 + border; the 50 px legend is drawn 500 px wide, scaled to 390 / 500: 39 px high
                Assert.Equal(new Size(395, 336), bitmap.Size);
                var legendRow = Enumerable.Range(0, bitmap.Width).Select(x => bitmap.GetPixel(x, 317)).ToList();
                Assert.Contains(legendRow, c => c.R < 60 && c.G > 100 && c.B < 60);
                Assert.Contains(legendRow, c => c.R > 200 && c.G < 60 && c.B < 60);
            }
        }

        [Fact]
        public void CirclePositionsLeaveTheCellCornersToTheBackgroundAndDynamicRackPositionsToYellow()
        {
            var rack = new LayoutDetails.RackLayout(Types, 3, new List<LayoutDetails.RackSampleInfo>
            {
                new LayoutDetails.RackSampleInfo(2, 1, false), new LayoutDetails.RackSampleInfo(3, 1, true), new LayoutDetails.RackSampleInfo(3, 2, false),
                new LayoutDetails.RackSampleInfo(3, 3, false), new LayoutDetails.RackSampleInfo(2, 2, false), new LayoutDetails.RackSampleInfo(1, 0, false),
            });

            using (var bitmap = new RenderFacade().GenerateBitmap(RenderSettings.RackLayout(rack, 0, Style(PositionType.Circle))))
            {
                AssertColor(Color.Yellow, CellCorner(bitmap, 1, 2));
                AssertColor(Color.Blue, CellMiddleLeft(bitmap, 1, 2));
                AssertColor(Color.White, CellCorner(bitmap, 2, 2));
                AssertColor(Color.Red, CellMiddleLeft(bitmap, 2, 2));
            }
        }

        [Fact]
        public void KineticWellsAreChartsInTheirSampleColourAndFlaggedWellsAreCrossedOut()
        {
            var plate = new LayoutDetails.Layout(Types, 3, 2, new[]
            {
                new LayoutDetails.Container(Enumerable.Range(1, 6).Select(g => new LayoutDetails.SampleInfo(g % 2 == 0 ? 2 : 3, g))),
            });
            var readings = Enumerable.Range(0, 6).Select(i => new Position1D<double>(new[] { 1.0, 2.0, 3.0 }) { IsFlagged = i == 4 });
            var settings = RenderSettings.KineticMatrix(plate, new Matrix1D<double>(readings), 0, Style(PositionType.Square));

            using (var bitmap = RegisteredRenderer().GenerateBitmap(settings))
            {
                // the chart (5 px in from the cell) is filled in the sample colour; its curve rises to the top right
                AssertColor(Color.Blue, At(bitmap, 1, 1, 12, 12));
                AssertColor(Color.Red, At(bitmap, 1, 2, 12, 12));
                AssertColor(Color.DarkOrange, At(bitmap, 2, 2, 20, 20));
                AssertColor(Color.Red, At(bitmap, 2, 3, 12, 12));
            }

            // the matrix runs over the whole grid: an unused well gets no chart and the wells after it keep their readings
            readings = Enumerable.Range(0, 6).Select(i => new Position1D<double>(new[] { 1.0, 2.0, 3.0 }) { IsFlagged = i == 5 });
            using (var bitmap = RegisteredRenderer().GenerateBitmap(RenderSettings.KineticMatrix(Plate(), new Matrix1D<double>(readings), 0, Style(PositionType.Square))))
            {
                AssertColor(Color.White, At(bitmap, 2, 2, 12, 12));
                AssertColor(Color.DarkOrange, At(bitmap, 2, 3, 20, 20));
            }
        }

        [Fact]
        public void SizesInCentimetresAreConvertedByTheScreenResolution()
        {
            float dpiX, dpiY;
            using (var screen = Graphics.FromHwnd(IntPtr.Zero)) { dpiX = screen.DpiX; dpiY = screen.DpiY; }
            var style = new RenderStyle(new ImageSize(10.16f, 7.62f, SizeUnits.cm));

            using (var bitmap = new RenderFacade().GenerateBitmap(RenderSettings.Layout(Plate(), 0, style)))
            {
                Assert.Equal(new Size((int)(10.16f * dpiX / 2.54f), (int)(7.62f * dpiY / 2.54f)), bitmap.Size);
            }
        }

        [Fact]
        public void MatrixRenderingWithoutItsMatrixAndImagesSmallerThanTheBorderAreRefused()
        {
            var renderer = new RenderFacade();

            Assert.Throws<ArgumentNullException>(() => renderer.GenerateBitmap(RenderSettings.EndpointMatrix(Plate(), null, 0)));
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                renderer.GenerateBitmap(RenderSettings.Layout(Plate(), 0, new RenderStyle(new ImageSize(4, 300, SizeUnits.px)))));
        }
    }
}
