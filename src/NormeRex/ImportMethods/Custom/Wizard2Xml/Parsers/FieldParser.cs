namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers
{
    /// <summary>
    /// Text parser of a measurement's own field.
    /// </summary>
    internal sealed class FieldParser : FieldParserBase
    {
        public override string MatrixName { get; }
        protected override ReadStringValues DataReader { get; }

        public FieldParser(Collector collector, string matrixName, ReadStringValues dataReader)
            : base(collector)
        {
            MatrixName = matrixName;
            DataReader = dataReader;
        }
    }
}
