using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers
{
    /// <summary>
    /// Makes the parser of one matrix for a given isotope.
    /// </summary>
    public interface IIsotopeParser
    {
        IParser ForIsotope(MeasurementIsotope isotope);
    }
}
