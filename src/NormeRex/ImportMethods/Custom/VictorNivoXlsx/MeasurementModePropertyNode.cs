namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class MeasurementModePropertyNode.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeBase" />
    internal class MeasurementModePropertyNode : NodeBase
    {
        /// <summary>
        /// Gets the measurement mode.
        /// </summary>
        /// <value>The measurement mode.</value>
        public string MeasurementMode { get; }

        #region Ctors and Dtor
        /// <summary>
        /// Keeps the mode text as written; "Band" decides whether a scan counts as plate data.
        /// </summary>
        public MeasurementModePropertyNode(NodeAddress address, string measurementMode)
            : base(address)
        {
            MeasurementMode = measurementMode;
        }
        #endregion
    }
}
