using NormeRex.PlugIns.ImportMethod;

namespace ImportSupport
{
    /// <summary>
    /// Tells which import method, other than the custom plug-in, took a file.
    /// </summary>
    internal static class ImportMethodDetector
    {
        /// <summary>
        /// The method named by the result when it is a method of its own (not None, not Custom); null for no result
        /// or one of the custom plug-in.
        /// </summary>
        public static NormeRex.Data.Xml.ImportMethod? Detect(IImportResult result)
        {
            if (result == null
                || result.ImportedMethod == NormeRex.Data.Xml.ImportMethod.None
                || result.ImportedMethod == NormeRex.Data.Xml.ImportMethod.Custom)
            {
                return null;
            }

            return result.ImportedMethod;
        }
    }
}
