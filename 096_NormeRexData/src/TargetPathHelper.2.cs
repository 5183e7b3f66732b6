namespace NormeRex.Data
{
    public static partial class TargetPathHelper
    {
        /// <summary>
        /// A macro value becomes part of a folder or file name, so it is cleaned like a file name:
        /// path separators and other invalid file-name characters are replaced with a space.
        /// Example: a value "a/b" becomes "a b".
        /// </summary>
        private static string CleanMacroValue(string macroValue)
        {
            return CleanFileName(macroValue);
        }
    }
}
