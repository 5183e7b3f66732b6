namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class MeasurementUnitPropertyNode.
    /// </summary>
    internal class MeasurementUnitPropertyNode : NodeBase
    {
        /// <summary>
        /// Gets the measurement unit.
        /// </summary>
        /// <value>The measurement unit.</value>
        public string MeasurementUnit { get; }

        #region Ctors and Dtor
        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementUnitPropertyNode"/> class.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="measurementUnit">The measurement unit.</param>
        public MeasurementUnitPropertyNode(NodeAddress address, string measurementUnit)
            :base(address)
        {
            // Kept as the raw trimmed value text.
            MeasurementUnit = measurementUnit;
        }
        #endregion
    }
}
