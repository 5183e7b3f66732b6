namespace NormeRex.Desktop.Controls.LayoutEditor.Models
{
    /// <summary>
    /// Defines mode the layout editor is operating under
    /// </summary>
    public enum LayoutEditMode
    {
        /// <summary>Information may only be read from layout</summary>
        ReadOnly,
        /// <summary>Element under pointer when button is pushed will be removed</summary>
        Erase,
        /// <summary>Information from current selection will be transferred to element under pointer when button is pushed</summary>
        Fill,
    }
}
