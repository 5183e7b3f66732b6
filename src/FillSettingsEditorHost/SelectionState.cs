namespace FillSettingsEditorHost
{
    /// <summary>
    /// The values are fixed at 0 and 1, so Off stays the default.
    /// </summary>
    internal enum SelectionState
    {
        Off = 0,
        On = 1,
        // The names the fill behaviour and the editor read the results under: the OK button gives Off, Cancel gives On
        Apply = Off,
        Cancel = On,
        Applied = Apply,
    }
}
