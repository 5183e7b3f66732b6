/*
 * Expands isotope parser templates into concrete parsers as isotopes are met during parsing. For
 * each isotope in a measurement, it looks up or builds a CompositeParser holding one parser per
 * template for that isotope name, then runs it on the whole measurement. Because parsers are
 * created lazily, matrix definitions reflect only the isotopes seen by earlier Parse calls.
 */
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers
{
    internal class IsotopeCompositeParser : ICompositeParser
    {
        private IIsotopeParser[] IsotopeParsers { get; }
        /// <summary>
        /// Cache of per-isotope composites keyed by isotope name, so the same parser objects are
        /// reused across measurements.
        /// </summary>
        private Dictionary<string, IParser> Parsers { get; } = new Dictionary<string, IParser>();
        
        public IsotopeCompositeParser(params IIsotopeParser[] isotopeParsers)
        {
            IsotopeParsers = isotopeParsers;
        }

        /// <summary>
        /// Returns an empty array until Parse has seen at least one isotope.
        /// </summary>
        public Matrix[] GetMatrixDefinitions()
            => Parsers.SelectMany(x => x.Value.GetMatrixDefinitions()).ToArray();

        public void Parse(Measurement measurement)
        {
            // The whole measurement is passed, not the isotope. The child parsers find their
            // isotope again by name.
            foreach (var isotope in measurement.IsotopeList)
            {
                GetOrCreateParserInstance(isotope).Parse(measurement);
            }
        }

        private IParser GetOrCreateParserInstance(MeasurementIsotope isotope)
        {
            // A repeated isotope name reuses the cached composite, so a measurement listing a name
            // twice is parsed twice by the same parser.
            if (Parsers.ContainsKey(isotope.Name)) return Parsers[isotope.Name];
            
            var result = new CompositeParser(IsotopeParsers.Select(x => x.ForIsotope(isotope)).ToArray());
            Parsers[isotope.Name] = result;
            
            return result;
        }

    }
}
