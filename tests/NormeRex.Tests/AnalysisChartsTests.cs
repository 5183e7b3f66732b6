namespace NormeRex.Tests
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Threading;
    using NormeRex.Data.Helpers;
    using Xunit;

    /// <summary>
    /// The logic beneath the Analysis program's charts (NormeRex.Desktop.AnalysisControls; the chart controls are WPF,
    /// which Mono cannot load): the tick labels of a kinetic chart's time axis, whose values are seconds, shown in the
    /// unit the user picks. The label providers are internal, so the tests reach them by name.
    /// </summary>
    public class AnalysisChartsTests
    {
        private static readonly Assembly Library = typeof(ScaleHelper).Assembly;

        private static string FormatLabel(string providerName, double seconds)
        {
            var provider = Activator.CreateInstance(Library.GetType("Charting." + providerName, true), true);
            return (string)provider.GetType().GetMethod("FormatLabel").Invoke(provider, new object[] { seconds });
        }

        [Fact]
        public void TimeAxisLabelsShowTheSecondsInTheChosenUnit()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // Milliseconds are shown in full; hours are rounded to at most three decimals; seconds stay as they are.
                Assert.Equal("1500", FormatLabel("ScaledLabelProvider", 1.5));
                Assert.Equal("1.5", FormatLabel("ScaledDecimalLabelProvider", 5400));
                Assert.Equal("0.343", FormatLabel("ScaledDecimalLabelProvider", 1234));
                Assert.Equal("2.25", FormatLabel("PlainNumericLabelProvider", 2.25));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
