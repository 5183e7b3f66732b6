using System.Linq;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers
{
    /// <summary>
    /// Text parser of a field of one isotope; the matrix is named "&lt;isotope&gt; &lt;field&gt;".
    /// </summary>
    internal sealed class IsotopeFieldParser : FieldParserBase
    {
        private string IsotopeName { get; }
        private string IsotopeMatrixName { get; }

        protected override ReadStringValues DataReader { get; }
        public override string MatrixName => $"{IsotopeName} {IsotopeMatrixName}";

        public IsotopeFieldParser(Collector collector, string isotopeName, string isotopeMatrixName, ReadStringIsotopeValues isotopeDataReader)
            : base(collector)
        {
            IsotopeName = isotopeName;
            IsotopeMatrixName = isotopeMatrixName;
            DataReader = (x) => isotopeDataReader(GetIsotope(x));
        }

        private MeasurementIsotope GetIsotope(Measurement measurement)
        {
            return measurement.IsotopeList?.FirstOrDefault(x => x.Name.Equals(IsotopeName));
        }
    }
}
