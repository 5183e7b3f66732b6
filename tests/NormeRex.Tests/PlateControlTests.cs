namespace NormeRex.Tests
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Threading;
    using NormeRex.Desktop.PlateControl.Enumerations;
    using Xunit;

    /// <summary>
    /// The rules beneath the plate control. Its classes are WPF controls (which Mono cannot load); the
    /// number format of the wells is internal, so the tests reach it by name.
    /// </summary>
    public class PlateControlTests
    {
        private static string Format(string value, int formatData, NumericFormat format)
        {
            var type = typeof(NumericFormat).Assembly.GetType("NormeRex.Desktop.PlateControl.NumericFormats.NumericalFormatting", true);
            var method = type.GetMethod("FormatStringValue", BindingFlags.Static | BindingFlags.NonPublic);
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                return (string)method.Invoke(null, new object[] { value, formatData, format });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void WellValuesAreShownInThePlatesNumericFormat()
        {
            Assert.Equal("2.35", Format("2.345", 2, NumericFormat.DecimalPlaces));
            Assert.Equal("1.000", Format("1", 3, NumericFormat.DecimalPlaces));
            Assert.Equal("0.0123", Format("0.012345", 3, NumericFormat.SigFigs));
            Assert.Equal("3", Format("2.5", 0, NumericFormat.Integer));
            Assert.Equal("3.141", Format("3.14159", 5, NumericFormat.FixedWidth));
            Assert.Equal("12.5", Format("12.50", 0, NumericFormat.Auto));
        }

        [Fact]
        public void TextThatIsNoNumberIsShownAsItIs()
        {
            Assert.Equal("Std 1", Format("Std 1", 2, NumericFormat.DecimalPlaces));
        }
    }
}
