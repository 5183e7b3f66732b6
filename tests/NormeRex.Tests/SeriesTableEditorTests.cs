namespace NormeRex.Tests
{
    using System.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Series;
    using NormeRex.Data.Xml;
    using Xunit;

    /// <summary>
    /// The rules beneath the series table editor (SeriesTableEditor and the analyte concentrations
    /// panel, WPF controls that Mono cannot load): pasted values are resolved into a series under the editor's
    /// operation options and its lines are computed from the series' base, operation and factor, as its
    /// FillRightColumnNumbers and ApplyRightColumnDataToCells do; the panel saves its multiplex settings as XML.
    /// </summary>
    public class SeriesTableEditorTests
    {
        [Fact]
        public void PastedDilutionSeriesIsResolvedAndItsLinesAreComputedFromBaseAndFactor()
        {
            string[] pasted = { "100", "50", "25", "12.5" };

            bool isSequence = RightColumnDataManager.TryResolveNumericSequence(pasted, SeriesOptions.PlusMinusMulDiv, false,
                out double baseValue, out double factor, out SeriesOperationType operation, out int repeat);

            Assert.True(isSequence);
            Assert.Equal(100, baseValue);
            Assert.Equal(SeriesOperationType.Div, operation);
            Assert.Equal(2, factor);
            Assert.Equal(0, repeat);

            var lines = RightColumnDataManager.GetRightColumnValues(RightColumnType.Numeric, "100",
                x => operation.PerformOperation(x, factor), repeat, 5, NumberFormatting.General, 0, false);
            Assert.Equal(new[] { "100", "50", "25", "12.5", "6.25" }, lines.Select(l => l.Item2));
            Assert.Equal(6.25, lines[4].Item1);
        }

        [Fact]
        public void EditorsBaseTypedInTheUsersCultureStartsTheSeries()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var lines = RightColumnDataManager.GetRightColumnValues(RightColumnType.Numeric, "2,5",
                    x => x * 2, 0, 3, NumberFormatting.General, 0, true);
                Assert.Equal(new[] { 2.5, 5, 10 }, lines.Select(l => l.Item1));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void EditorsDefaultOptionsOfferOnlyAdditionSoAMultiplicativePasteLoadsAsPlainValues()
        {
            // The editor's default SeriesOptions (the former None) shows only the plus toggle.
            Assert.Equal(new[] { SeriesOperationType.Plus }, SeriesOptions.Plus.GetAvailableOperations());

            bool isSequence = RightColumnDataManager.TryResolveNumericSequence(new[] { "1", "2", "4", "8" }, SeriesOptions.Plus,
                false, out _, out _, out _, out _);

            Assert.False(isSequence);
        }

        [Fact]
        public void PasteWithAnEntryThatIsNoNumberIsNoSeriesAndSavesAsZeroMarkedInvalid()
        {
            bool isSequence = RightColumnDataManager.TryResolveNumericSequence(new[] { "1", "abc", "3" }, SeriesOptions.PlusMinusMulDiv,
                false, out _, out _, out _, out _);
            string saved = NumericInputHelper.FormatAsInvariantString("abc", RightColumnType.Numeric, out bool isValid);

            Assert.False(isSequence);
            Assert.Equal("0", saved);
            Assert.False(isValid);
        }

        [Fact]
        public void AnalytePanelsDivisionSeriesIsSavedAndReadBackAsDivide()
        {
            var settings = new MultiplexSettings
            {
                FactorSpecified = true,
                Factor = 3,
                OperationSpecified = true,
                Operation = PlexesOperation.Divide,
                Container = new[] { new MultiplexSettingsContainer { StartConcentrationSpecified = true, StartConcentration = 900, Units = "ng/ml" } },
            };

            string xml = settings.SerializeToString();
            var read = xml.DeserializeString<MultiplexSettings>();

            Assert.Contains("Divide", xml);
            Assert.True(read.OperationSpecified);
            Assert.Equal(PlexesOperation.Divide, read.Operation);
            Assert.Equal(900, read.Container.Single().StartConcentration);
        }
    }
}
