using System.Globalization;

namespace NormeRex;

/// <summary>
/// Text helpers for messages and captions. (Not named StringExtensions: in namespace NormeRex that name would hide the
/// StringExtensions classes the expression Evaluator and CurveFitBase call by their plain names.)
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
