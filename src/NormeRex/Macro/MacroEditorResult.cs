namespace NormeRex.Macro
{
    /// <summary>
    /// Defines the result returned by IMacroEditor.ShowDialog.
    /// </summary>
    public class MacroEditorResult
    {
        /// <summary>
        /// Immutable pair of an outcome flag and the edited text returned by an editor dialog.
        /// </summary>
        private readonly bool success;
        private readonly string argumentsString;

        /// <summary>
        /// Initializes a new instance of the <see cref="MacroEditorResult"/> class.
        /// </summary>
        /// <param name="success">A value that indicates success.</param>
        /// <param name="argumentsString">The result string.</param>
        public MacroEditorResult(bool success, string argumentsString)
        {
            // The string is stored as given whatever the success flag is, so it can be null.
            this.success = success;
            this.argumentsString = argumentsString;
        }

        /// <summary>
        /// Gets a value that indicates success.
        /// </summary>
        public bool Success => this.success;

        /// <summary>
        /// Gets the result string.
        /// </summary>
        public string ArgumentsString => this.argumentsString;
    }
}
