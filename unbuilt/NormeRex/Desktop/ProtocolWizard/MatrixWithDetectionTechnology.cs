namespace NormeRex.Desktop.ProtocolWizard
{
    using NormeRex.Data.Xml;

    /// <summary>
    /// Pairs a measurement matrix with the detection technology it was recorded with.
    /// </summary>
    public class MatrixWithDetectionTechnology
    {
        /// <summary>
        /// Gets or sets the measurement matrix.
        /// </summary>
        public assayMatrix Matrix { get; set; }

        /// <summary>
        /// Gets or sets the detection technology of the matrix.
        /// </summary>
        public ProtocolWizardSettingsTechnology Technology { get; set; }
    }
}
