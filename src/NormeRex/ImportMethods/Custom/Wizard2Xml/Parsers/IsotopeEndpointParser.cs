/*
 * Reads one numeric endpoint for one named isotope from a measurement. The constructor wraps the
 * isotope-level reader so that the base class's measurement-level DataReader first finds the
 * isotope by name, then extracts the values. The matrix name joins the isotope name and the
 * endpoint label.
 */
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers
{
    internal sealed class IsotopeEndpointParser : EndpointParserBase
    {
        private string IsotopeName { get; }
        private string IsotopeMatrixName { get; }

        protected override ReadDoubleValues DataReader { get; }
        protected override MatrixNumericalFormatting NumericalFormatting { get; }
        /// <summary>
        /// For isotope "H3" and label "CPM" this yields "H3 CPM".
        /// </summary>
        public override string MatrixName => GetMatrixName(IsotopeMatrixName);

        public IsotopeEndpointParser(Collector collector, string isotopeName, string isotopeMatrixName, MatrixNumericalFormatting numericalFormatting, ReadDoubleIsotopeValues isotopeDataReader)
            :base(collector)
        {
            IsotopeName = isotopeName;
            IsotopeMatrixName = isotopeMatrixName;
            NumericalFormatting = numericalFormatting;
            // Adapts the isotope reader to the measurement-shaped delegate the base class expects.
            DataReader = (x) => isotopeDataReader(GetIsotope(x));
        }

        private MeasurementIsotope GetIsotope(Measurement measurement)
        {
            // Matches the first isotope whose name equals IsotopeName exactly (case-sensitive). It
            // yields null if the list is null or has no match, and that null is passed to the
            // reader.
            return measurement.IsotopeList?.FirstOrDefault(x => x.Name.Equals(IsotopeName));
        }

        private string GetMatrixName(string isotopeMatrixName) => $"{IsotopeName} {isotopeMatrixName}";
    }
}
