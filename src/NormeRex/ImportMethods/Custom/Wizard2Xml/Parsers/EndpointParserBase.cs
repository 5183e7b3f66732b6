using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers
{
    /// <summary>
    /// Base for numeric parsers: one value list per sample, flagged where no holder was detected.
    /// </summary>
    internal abstract class EndpointParserBase : ParserBase<double>
    {
        public override MatrixType MatrixType => MatrixType.Sample;
        protected abstract ReadDoubleValues DataReader { get; }
        protected abstract MatrixNumericalFormatting NumericalFormatting { get; }

        protected EndpointParserBase(Collector collector)
            : base(collector)
        {
        }

        public override Matrix[] GetMatrixDefinitions()
            => new[] { new Matrix { Id = MatrixName, Name = MatrixName, Type = MatrixType, NumericalFormatting = NumericalFormatting } };

        public override void Parse(Measurement measurement)
        {
            // Flagged where the file says that no holder was detected; an unreadable value counts as detected.
            var isFlagged = bool.TryParse(measurement.IsHolderDetected, out var isHolderDetected) && !isHolderDetected;
            var data = new PositionData<double>(DataReader(measurement), isFlagged);
            Collector.Collect(this, data);
        }
    }
}
