using System.Text.RegularExpressions;

namespace NormeRex.Desktop.Controls.Helpers
{
    internal static class PropertyPathHelper
    {
        /// <summary>
        /// Accepts Name or Name[index], e.g. "Wells[-2]" gives name Wells and index -2; the name
        /// must start with a letter.
        /// </summary>
        private const string PropertyRegex = @"^(?<name>[a-zA-Z][\w]*)(\[(?<index>\-?[0-9]+)\])?$";

        /// <summary>
        /// Recognizes the property.
        /// </summary>
        /// <param name="propertyPath">The property path (it may physically specify an indexer (ArrayName[123]))</param>
        /// <param name="propertyName">The (extracted) name of the property</param>
        /// <param name="index">The (extracted) index (if matched)</param>
        /// <returns>true if the formatting has been accepted and decomposed</returns>
        public static bool RecognizeProperty(string propertyPath, out string propertyName, out int index)
        {
            propertyName = null;
            index = -1;

            var m = Regex.Match(propertyPath, PropertyRegex);
            if (!m.Success)
                return false;

            propertyName = m.Groups["name"].Value;

            var i = m.Groups["index"];
            // Index digits beyond int range make int.Parse throw.
            index = i.Success ? int.Parse(i.Value) : -1;
            // Returns true only when an index was present; a plain valid name still yields its
            // name but returns false.
            return i.Success;
        }
    }

}
