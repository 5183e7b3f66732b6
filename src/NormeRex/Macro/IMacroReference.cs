namespace NormeRex.Macro
{
    /// <summary>
    /// Represents a discovered macro reference.
    /// </summary>
    public interface IMacroReference
    {
        /// <summary>
        /// Gets the macro matched with the reference.
        /// </summary>
        IMacro Macro { get; }

        /// <summary>
        /// Gets the portion of the text that represents the macro reference.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Gets the index in the input where the match begins.
        /// </summary>
        int StartIndex { get; }
    }
}
