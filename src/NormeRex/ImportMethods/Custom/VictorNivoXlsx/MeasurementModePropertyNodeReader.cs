/*
 * Reads the one-row MEASUREMENT MODE property into a MeasurementModePropertyNode, using the shared
 * key/value parsing.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class MeasurementModePropertyNodeReader.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.KeyValueNodeReaderBase" />
    internal class MeasurementModePropertyNodeReader : KeyValueNodeReaderBase
    {
        private const string Key = "MEASUREMENT MODE";
        #region Ctors and Dtor
        public MeasurementModePropertyNodeReader(NodeWorksheet nodeWorksheet) 
            : base(nodeWorksheet)
        {
        }
        #endregion
        #region Overrides of KeyValueNodeReaderBase

        /// <summary>
        /// Exact, case-sensitive comparison with the already trimmed first cell, so a key followed
        /// by any extra text is not accepted.
        /// </summary>
        protected override bool IsKey(string value) =>
            Key.Equals(value);

        protected override NodeBase CreateNode(NodeAddress address, string value) =>
            new MeasurementModePropertyNode(address, value);
        #endregion
    }
}
