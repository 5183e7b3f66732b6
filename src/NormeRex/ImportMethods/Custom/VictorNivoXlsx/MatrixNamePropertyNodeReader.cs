/*
 * Reads rows whose trimmed key starts with WAVELENGTH, RATIO or EMISSION FILTER and wraps the
 * value as a matrix-name property node.
 */
using System.Text.RegularExpressions;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal class MatrixNamePropertyNodeReader : KeyValueNodeReaderBase
    {
        #region Ctors and Dtor
        public MatrixNamePropertyNodeReader(NodeWorksheet nodeWorksheet) 
            : base(nodeWorksheet)
        {
        }
        #endregion
        #region Overrides of KeyValueNodeReaderBase

        /// <summary>
        /// The match is on the prefix only and is case-sensitive, so a key such as "WAVELENGTH 2"
        /// also qualifies.
        /// </summary>
        protected override bool IsKey(string value) =>
            Regex.Match(value, "^(WAVELENGTH|RATIO|EMISSION FILTER)").Success;

        protected override NodeBase CreateNode(NodeAddress address, string value) => 
            new MatrixNamePropertyNode(address, value);
        #endregion
    }
}
