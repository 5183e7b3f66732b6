/*
 * Reads the one-row MEASUREMENT UNIT property into a MeasurementUnitPropertyNode, using the shared
 * key/value parsing.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class OperationMeasurementUnitNodeReader.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.KeyValueNodeReaderBase" />
    internal class OperationMeasurementUnitNodeReader : KeyValueNodeReaderBase
    {
        private const string Key = "MEASUREMENT UNIT";
        #region Ctors and Dtor
        public OperationMeasurementUnitNodeReader(NodeWorksheet nodeWorksheet) 
            : base(nodeWorksheet)
        {
        }
        #endregion
        #region Overrides of KeyValueNodeReaderBase

        /// <summary>
        /// Exact, case-sensitive comparison with the trimmed first cell, so a key with trailing
        /// text, such as a unit in brackets, does not match.
        /// </summary>
        protected override bool IsKey(string value) =>
            Key.Equals(value);


        protected override NodeBase CreateNode(NodeAddress address, string value) =>
            new MeasurementUnitPropertyNode(address, value);
        #endregion
    }
}
