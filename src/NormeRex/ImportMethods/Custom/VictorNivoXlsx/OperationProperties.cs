namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class OperationProperties.
    /// </summary>
    internal class OperationProperties
    {
        #region Ctors and Dtor
        /// <summary>
        /// Unit and mode may be null when their rows were absent; matrix names may be an empty
        /// array.
        /// </summary>
        public OperationProperties(string measurementUnit, string measurementMode, string[] matrixNames)
        {
            MeasurementUnit = measurementUnit;
            MeasurementMode = measurementMode;
            MatrixNames = matrixNames;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the measurement unit.
        /// </summary>
        /// <value>The measurement unit.</value>
        public string MeasurementUnit { get; }

        /// <summary>
        /// Gets the measurement mode.
        /// </summary>
        /// <value>The measurement mode.</value>
        public string MeasurementMode { get; }

        /// <summary>
        /// Gets the name of the matrix.
        /// </summary>
        /// <value>The name of the matrix.</value>
        public string[] MatrixNames { get; }
        #endregion

    }
}
