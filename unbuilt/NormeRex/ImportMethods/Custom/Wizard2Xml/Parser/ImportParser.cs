using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parser
{
    /// <summary>
    /// Full parser that delegates every read to the Wizard2Xml extension methods.
    /// </summary>
    public class ImportParser : IDataParser
    {
        #region Constructors

        internal ImportParser()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Get the size of the number of racks x and y
        /// </summary>
        public void GetLayoutSize(WizardMeasurementData data, out int width, out int height)
        {
            data.GetLayoutSize(out width, out height);
        }

        /// <summary>
        /// Get a list of endpoint measure
        /// </summary>
        public Matrix1D<double> GetEndpointMatrix(WizardMeasurementData data, string isotopName, string propertyName)
        {
            // Returns null when the property name is empty or the data fails the validity checks.
            return data.GetEndpointMatrix(isotopName, propertyName);
        }

        /// <summary>
        /// Get a string list
        /// </summary>
        public Matrix1D<string> GetStringMatrix(WizardMeasurementData data, string isotopName, string propertyName)
        {
            return data.GetStringMatrix(isotopName, propertyName);
        }

        /// <summary>
        /// Get a list of spectral data
        /// </summary>
        public Matrix1D<double> GetSpectralMatrix(WizardMeasurementData data)
        {
            return data.GetSpectralMatrix();
        }

        /// <summary>
        /// Reads a property of the measurement itself rather than of one of its isotopes.
        /// </summary>
        public Matrix1D<string> GetStringMeasurementMatrix(WizardMeasurementData data, string propertyName)
        {
            return data.GetStringMatrixFromMeasurement(propertyName);
        }

        #endregion
    }
}
