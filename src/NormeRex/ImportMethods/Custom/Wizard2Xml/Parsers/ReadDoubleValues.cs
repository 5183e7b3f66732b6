using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers
{
    /// <summary>
    /// Reads the numeric values of one position from a measurement.
    /// </summary>
    internal delegate double[] ReadDoubleValues(Measurement measurement);
}
