namespace FillSettingsEditorHost
{
    /// <summary>
    /// The values are fixed at 0 and 1, so Off stays the default.
    /// </summary>
    internal enum SelectionState
    {
        Off = 0,
        On = 1,
    }
}
