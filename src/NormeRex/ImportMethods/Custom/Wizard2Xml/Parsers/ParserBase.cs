using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers
{
    /// <summary>
    /// Parser of one matrix: reads each measurement into the collector under the matrix name.
    /// </summary>
    internal abstract class ParserBase<T> : IParser
    {
        protected Collector Collector { get; }

        public abstract string MatrixName { get; }

        public abstract MatrixType MatrixType { get; }

        protected ParserBase(Collector collector)
        {
            Collector = collector;
        }

        public virtual Matrix[] GetMatrixDefinitions()
            => new[] { new Matrix { Id = MatrixName, Name = MatrixName, Type = MatrixType } };

        public abstract void Parse(Measurement measurement);
    }
}
