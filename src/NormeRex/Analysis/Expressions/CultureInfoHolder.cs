namespace NormeRex.Analysis.Expressions
{
    /// <summary>
    /// Static shared slot for the culture results are formatted in; it is null until something assigns it
    /// (formatting then uses the current culture).
    /// </summary>
    internal sealed class CultureInfoHolder
    {
        internal static System.Globalization.CultureInfo Culture;
    }
}
