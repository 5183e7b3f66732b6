/*
 * Hands out the two IDataParser implementations; each property read creates a new instance, so
 * callers never share a parser object.
 */
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parser
{
    public class ParserManager
    {
        #region Public Properties

        public static IDataParser ImportParser
        {
            get
            {
                return new ImportParser();
            }
        }

        public static IDataParser CompatibilityParser
        {
            get
            {
                return new CompatibilityParser();
            }
        }

        #endregion
    }
}
