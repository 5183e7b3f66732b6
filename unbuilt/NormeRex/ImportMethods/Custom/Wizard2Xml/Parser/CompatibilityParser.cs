/*
 * Parser that IsCompatible hands to the result builder when asking which measurements a file
 * supports: the layout size is read from the real data, while every value matrix comes back empty.
 */
using System.Linq;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parser
{
    /// <summary>
    /// Its limitation is that it will ignore all the isotope and measurement lists
    /// </summary>
    public class CompatibilityParser : IDataParser
    {
        #region Constructors

        /// <summary>
        /// Internal constructor; instances are obtained through ParserManager.CompatibilityParser.
        /// </summary>
        internal CompatibilityParser()
        {
        }

        #endregion

        #region Public Methods

        public void GetLayoutSize(WizardMeasurementData data, out int width, out int height)
        {
            // Same layout as the import parser: the shared rack width, or 12 when it cannot be
            // determined, by 8.
            data.GetLayoutSize(out width, out height);
        }

        public Matrix1D<double> GetEndpointMatrix(WizardMeasurementData data, string isotopName, string propertyName)
        {
            // Empty regardless of arguments; neither the data nor the isotope and property names
            // are read.
            return new Matrix1D<double>(Enumerable.Empty<Position1D<double>>());
        }

        public Matrix1D<string> GetStringMatrix(WizardMeasurementData data, string isotopName, string propertyName)
        {
            return new Matrix1D<string>(Enumerable.Empty<Position1D<string>>());
        }

        public Matrix1D<double> GetSpectralMatrix(WizardMeasurementData data)
        {
            return new Matrix1D<double>(Enumerable.Empty<Position1D<double>>());
        }

        public Matrix1D<string> GetStringMeasurementMatrix(Model.WizardMeasurementData measurementData, string propertyName)
        {
            return new Matrix1D<string>(Enumerable.Empty<Position1D<string>>());
        }

        #endregion
    }
}
