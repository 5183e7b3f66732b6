namespace NormeRex.Macro
{
    /// <summary>
    /// Defines an editor that is capable of showing the user a macro-enabled editor of some kind.
    /// </summary>
    public interface IMacroEditor
    {
        /// <summary>
        /// Shows a dialog.
        /// </summary>
        /// <param name="configuration">The configuration to be applied.</param>
        /// <param name="macros">The macro bundle to be used.</param>
        /// <returns>The result of the dialog.</returns>
        MacroEditorResult ShowDialog(MacroEditorConfiguration configuration, IMacroBundle macros);
    }
}
