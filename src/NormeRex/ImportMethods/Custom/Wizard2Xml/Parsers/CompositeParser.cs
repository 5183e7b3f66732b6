/*
 * Treats several parsers as one. Matrix definitions are the children's lists joined in constructor
 * order, and Parse passes the same measurement to every child in that order.
 */
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers
{
    internal class CompositeParser : ICompositeParser
    {
        private IParser[] Parsers { get; }

        public CompositeParser(params IParser[] parsers)
        {
            Parsers = parsers;
        }

        public Matrix[] GetMatrixDefinitions()
            => Parsers.SelectMany(x => x.GetMatrixDefinitions()).ToArray();

        public void Parse(Measurement measurement)
        {
            Parsers.ForEach(x => x.Parse(measurement));
        }
    }
}
