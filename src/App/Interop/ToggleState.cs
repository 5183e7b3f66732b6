/*
 * Two-state on/off value, where Disabled is the zero default.
 */
namespace App.Interop
{
    internal enum ToggleState
    {
        Disabled = 0,
        Enabled = 1
    }
}
