namespace App
{
    /// <summary>
    /// The protocol editor's part of the analysis launch cmd line editor's view model.
    /// </summary>
    internal partial class ParameterEditorHost
    {
        /// <summary>
        /// Gets a flag indicating that the protocol editor is shown (it exists only when the protocol path may be edited).
        /// </summary>
        public bool IsProtocolEditorVisible => this.ProtocolCmdBuilder != null;
    }
}
