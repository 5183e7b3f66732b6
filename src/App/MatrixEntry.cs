/*
 * Carries one named matrix with its two type tags and data text, empty by default.
 */
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace App
{
    internal class MatrixEntry
    {
        public string Name { get; set; }
        public MatrixDataType MatrixDataType { get; set; }
        public MatrixType DataType { get; set; }
        public string Data { get; set; } = "";
    }
}
