/*
 * Formats macro keys and supplies a matcher that finds keys in that form.
 */
namespace NormeRex.Macro
{
    public interface IMacroKeyFormatter : IValueFormatter<string>
    {
        IMacroMatcher Matcher { get; }
    }
}
