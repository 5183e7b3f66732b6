/*
 * Splits a path segment such as "Items[2]" into a property name and an optional integer index.
 */
using System;
using System.Text.RegularExpressions;

namespace NormeRex.Desktop.PropertyEditor.Helpers
{
  internal static class PropertyPathHelper
  {
    /// <summary>
    /// "Items[-1]" gives name Items, index -1 and true; "Items" gives name Items, index -1 and
    /// false; "2x" fails, leaving name null.
    /// </summary>
    private const string PropertyRegex = @"^(?<name>[a-zA-Z][\w]*)(\[(?<index>\-?[0-9]+)\])?$";

    public static bool RecognizeProperty(string propertyPath, out string propertyName, out int index)
    {
      propertyName = null;
      index = -1;

      var match = Regex.Match(propertyPath, PropertyRegex);

      if (!match.Success)
      {
        return false;
      }

      propertyName = match.Groups["name"].Value;
      var indexGroup = match.Groups["index"];

      index = indexGroup.Success ? Int32.Parse(indexGroup.Value) : -1;

      // The result reports whether an index was present, so a valid plain name returns false even
      // though propertyName is set.
      return indexGroup.Success;
    }
  }
}
