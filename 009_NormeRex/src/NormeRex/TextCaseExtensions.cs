using System.Globalization;

namespace NormeRex;

/// <summary>
/// Text helpers for messages and captions. (Not named StringExtensions, which 028 names: in namespace NormeRex that
/// name would hide the StringExtensions classes 166 and 199 call by their plain names.)
/// </summary>
public static class TextCaseExtensions
{
    /// <summary>
    /// Capitalises the first letter of each word ("protocol" becomes "Protocol").
    /// </summary>
    public static string ToTitleCase(this string value)
    {
        return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value);
    }
}
