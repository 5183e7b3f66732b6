/*
 * Builds a parser that imports only the CPM matrix, passed through Factory.Isotope.
 */
using NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml
{
    public class CPMImporter : ImporterBase
    {
        protected override IParser BuildParser() =>
            Factory.Isotope(
                Factory.CpmMatrix());
    }
}
