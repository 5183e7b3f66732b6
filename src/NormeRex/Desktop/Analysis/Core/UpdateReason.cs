/*
 * Tells whether an update stems from changed data or version.
 */
namespace NormeRex.Desktop.Analysis.Core
{
    public enum UpdateReason
    {
        DataChanged,
        VersionChanged,
    }
}
