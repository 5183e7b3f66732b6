using System.Globalization;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers
{
    /// <summary>
    /// Reads each sample's spectrum, the comma separated counts of its channels.
    /// </summary>
    internal sealed class SpectrumChannelCountsMatrixParser : EndpointParserBase
    {
        private const string SpectrumChannelCountsMatrixName = "SpectrumChannelCounts";

        public override string MatrixName => SpectrumChannelCountsMatrixName;

        protected override ReadDoubleValues DataReader { get; } =
            x => string.IsNullOrEmpty(x.SpectrumChannelCounts?.Value)
                ? new double[0]
                : CsvFormatter.ReadCsvToDoubles(x.SpectrumChannelCounts.Value, CultureInfo.InvariantCulture);

        protected override MatrixNumericalFormatting NumericalFormatting { get; } =
            new MatrixNumericalFormatting { Type = MatrixNumericalFormattingType.DecimalPlaces, Precision = 0 };

        public SpectrumChannelCountsMatrixParser(Collector collector)
            : base(collector)
        {
        }
    }
}
