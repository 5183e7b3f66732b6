namespace Charts
{
    /// <summary>
    /// Static shared slot for the text the QC tables and vectors fall back to; it is null until something assigns it
    /// (the included-observations header then shows the observation's name).
    /// </summary>
    internal sealed class StringHolder
    {
        internal static string Text;
    }

    /// <summary>
    /// Static shared slot for the culture the QC tables format numbers in; it is null until something assigns it
    /// (formatting then uses the current culture).
    /// </summary>
    internal sealed class CultureInfoHolder
    {
        internal static System.Globalization.CultureInfo Culture;
    }
}
