namespace NormeRex.Macro
{
    /// <summary>
    /// Defines a configuration of an IMacroEditor.
    /// </summary>
    public class MacroEditorConfiguration
    {
        /// <summary>
        /// Every field is optional and stays null or false when omitted; the instance is immutable
        /// after construction.
        /// </summary>
        private readonly string title;
        private readonly string initialValue;
        private readonly bool shouldSelectAllOnShow;
        private readonly string description;
        private readonly bool isMultiLine;

        /// <summary>
        /// Initializes a new instance of the <see cref="MacroEditorConfiguration"/> class.
        /// </summary>
        /// <param name="title">The title of the dialog.</param>
        /// <param name="description">The description of the dialog.</param>
        /// <param name="initialValue">The initial value of the dialog.</param>
        /// <param name="shouldSelectAllOnShow">A value that indicates whether the text should be completely selected when the dialog shows.</param>
        /// <param name="isMultiLine">A value that indicates that the text box will be for multiple lines.</param>
        public MacroEditorConfiguration(string title = null, string description = null, string initialValue = null, bool shouldSelectAllOnShow = false, bool isMultiLine = false)
        {
            // Values are stored as given, with no validation; a null title, description or initial
            // value is passed on to the editor as null.
            this.title = title;
            this.description = description;
            this.initialValue = initialValue;
            this.shouldSelectAllOnShow = shouldSelectAllOnShow;
            this.isMultiLine = isMultiLine;
        }

        /// <summary>
        /// Gets the title of the dialog.
        /// </summary>
        public string Title => this.title;

        /// <summary>
        /// Gets the initial value of the dialog.
        /// </summary>
        public string InitialValue => this.initialValue;

        /// <summary>
        /// Gets a value that indicates whether the text should be completely selected when the dialog shows.
        /// </summary>
        public bool ShouldSelectAllOnShow => this.shouldSelectAllOnShow;

        /// <summary>
        /// Gets the description of the dialog.
        /// </summary>
        public string Description => this.description;

        /// <summary>
        /// Gets a value that indicates that the text box will be for multiple lines.
        /// </summary>
        public bool IsMultiLine => this.isMultiLine;
    }
}
