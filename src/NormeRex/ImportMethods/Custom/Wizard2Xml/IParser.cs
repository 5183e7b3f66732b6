using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml
{
    /// <summary>
    /// Reads matrices from each measurement of the file and describes the matrices it has read.
    /// </summary>
    public interface IParser
    {
        Matrix[] GetMatrixDefinitions();

        void Parse(Measurement measurement);
    }
}
