namespace NormeRex.Tests
{
    using System;
    using System.Globalization;
    using System.Threading;
    using NormeRex.Data.Helpers;
    using NormeRex.Data.Xml;
    using Xunit;

    /// <summary>
    /// The Analysis program's chart control shows a kinetic chart's time axis, whose values are
    /// seconds, in the unit the user picks; the fourth scale is days. The label provider is internal: reached by name.
    /// </summary>
    public class ChartPreparationTests
    {
        [Fact]
        public void TheDaysScaleShowsSecondsAsDaysRoundedToThreeDecimals()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var type = typeof(ScaleHelper).Assembly.GetType("Charting.ScaledDecimalLabelProviderAlt", true);
                var provider = Activator.CreateInstance(type, true);
                var format = type.GetMethod("FormatLabel");

                Assert.Equal("1.5", format.Invoke(provider, new object[] { 129600d }));
                Assert.Equal("0.014", format.Invoke(provider, new object[] { 1234d }));
                Assert.Equal(1 / 86400d, ScaleHelper.GetScaleCoefficient(MatrixXAxisTimeViewType.Days));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
