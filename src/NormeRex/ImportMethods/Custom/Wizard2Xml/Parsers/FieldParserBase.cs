/*
 * Base for parsers that produce text (Field) matrices. The subclass supplies a reader delegate,
 * and each Parse wraps what it returns for the measurement in a PositionData and hands it, with
 * this parser, to the Collector.
 */
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers
{
    internal abstract class FieldParserBase : ParserBase<string>
    {
        public override MatrixType MatrixType => MatrixType.Field;
        protected abstract ReadStringValues DataReader { get; }

        protected FieldParserBase(Collector collector)
            :base(collector)
        {
        }

        public override void Parse(Measurement measurement)
        {
            var data = new PositionData<string>(DataReader(measurement), false);
            Collector.Collect(this, data);
        }
    }
}
