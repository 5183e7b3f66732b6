namespace NormeRex.Tests
{
    using System.Globalization;
    using System.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Persistence;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.LayoutGrid;
    using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;
    using Xunit;

    /// <summary>
    /// The logic beneath 190's measurements editor (MeasurementsEditor, issue 13; WPF, which Mono cannot load): its pad
    /// view's text in the decimal separator chosen in the editor (the culture override it sets around formatting and
    /// parsing), and the size of the plate grid it draws the selected container's matrices in (074's layout grid).
    /// </summary>
    public class MeasurementsEditorTests
    {
        private static SupportedMeasurements Endpoint()
        {
            return new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint } }, 3, 2);
        }

        [Fact]
        public void PadViewTextTakesTheChosenDecimalSeparatorBothWays()
        {
            // The editor's combo index 2 is ",": its culture copy gets that separator for the pad view's text
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ",";
            var containers = PmcExtensions.Parse("Plate 1\nAbsorbance\n0.125 0.25 0.5\n1 2 2.75", Endpoint(), (LayoutDetails.BaseLayout)null);
            try
            {
                PmcExtensions.SetFormatterLocalCultureOverride(culture);
                var text = containers.Format(Endpoint(), false, ExportType.LocalCultureFormatted, false);
                Assert.Contains("0,125", text);
                Assert.DoesNotContain("0.125", text);

                // The text typed back into the pad view is read in the same separator
                PmcExtensions.SetParserLocalCultureOverride(culture);
                var parsed = PmcExtensions.Parse(text.Replace("2,75", "3,5"), Endpoint(), (LayoutDetails.BaseLayout)null, null, false, true);
                var matrix = (Matrix1D<double>)parsed[0][0];
                Assert.Equal(new[] { 0.125, 0.25, 0.5, 1, 2, 3.5 }, matrix.Select(position => position[0].Value));
            }
            finally
            {
                PmcExtensions.SetFormatterLocalCultureOverride(null);
                PmcExtensions.SetParserLocalCultureOverride(null);
            }
        }

        [Fact]
        public void PlateGridPositionsAreAsLargeAsTheShownScanPositions()
        {
            // A scan of 3 x 3 points a well on a 2 x 1 plate: the grid holds one matrix of 2 x 1 positions of 3 x 3 cells
            var scan = new SupportedMeasurements(new[] { new Matrix { Id = "Raw", Name = "Scan", Type = MatrixType.Scan } }, 2, 1);
            var containers = PmcExtensions.Parse("Indices X:3;Y:0.5:+0.5:3;Units:mm\nA1 1 2 3 4 5 6 7 8 9\nA2 1 2 3 4 5 6 7 8 9", scan, (LayoutDetails.BaseLayout)null);
            var shown = new LayoutVisualDataSelector<double>(containers).SelectData(0, null).ToArray();

            var size = GridContentSizeExtensions.CreateContentSize<double>(containers, shown, 2, 1);

            Assert.Equal(new[] { 1, 2, 1, 2, 3, 3 }, new[] { size.MatricesCount, size.MatrixWidth, size.MatrixHeight, size.PositionsCount, size.PositionWidth, size.PositionHeight });

            // Endpoint values take one cell a position
            var endpoint = PmcExtensions.Parse("Absorbance\n1 2 3\n4 5 6", Endpoint(), (LayoutDetails.BaseLayout)null);
            var endpointSize = GridContentSizeExtensions.CreateContentSize<double>(endpoint, new LayoutVisualDataSelector<double>(endpoint).SelectData(0, null).ToArray(), 3, 2);
            Assert.Equal(new[] { 1, 6, 1, 1 }, new[] { endpointSize.MatricesCount, endpointSize.PositionsCount, endpointSize.PositionWidth, endpointSize.PositionHeight });
        }
    }
}
