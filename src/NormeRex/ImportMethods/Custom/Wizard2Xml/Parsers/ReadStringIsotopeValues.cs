using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers
{
    /// <summary>
    /// Reads the text values of one position from an isotope of a measurement.
    /// </summary>
    internal delegate string[] ReadStringIsotopeValues(MeasurementIsotope isotope);
}
