/*
 * Declares how wizard measurement data is read: layout width and height, and one-dimensional
 * matrices of doubles or strings picked by isotope and property name, by property name alone, or
 * with no selector.
 */
using System;
using NormeRex.Data.Pmc;
using System.Xml.Serialization;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parser
{    
    public interface IDataParser
    {
        /// <summary>
        /// Both dimensions come back through out parameters from a single call.
        /// </summary>
        void GetLayoutSize
            (WizardMeasurementData measurementData,
            out Int32 width, out Int32 height);

        Matrix1D<double> GetEndpointMatrix
            (WizardMeasurementData measurementData,
            String isotopName,
            String propertyName);

        Matrix1D<String> GetStringMatrix
            (WizardMeasurementData measurementData,
            String isotopName,
            String propertyName);

        Matrix1D<double> GetSpectralMatrix
            (WizardMeasurementData measurementData);

        Matrix1D<String> GetStringMeasurementMatrix
            (WizardMeasurementData measurementData,
            String propertyName);
    }
}
