namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Defines a way to manage the locales in context functions.
    /// </summary>
    public interface ILocale
    {
        /// <summary>
        /// Gets the list separator.
        /// </summary>
        string ListSeparator { get; }

        /// <summary>
        /// Adjusts the current culture to the resources. Also it should update the list separator.
        /// </summary>
        void AdjustCulture();
    }
}
