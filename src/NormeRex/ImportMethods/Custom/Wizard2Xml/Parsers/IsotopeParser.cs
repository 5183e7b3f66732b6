using System;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers
{
    /// <summary>
    /// Makes a parser for an isotope by its name.
    /// </summary>
    internal class IsotopeParser : IIsotopeParser
    {
        private Func<string, IParser> CreateParser { get; }

        public IsotopeParser(Func<string, IParser> createParser)
        {
            CreateParser = createParser;
        }

        public IParser ForIsotope(MeasurementIsotope isotope) => CreateParser(isotope.Name);
    }
}
