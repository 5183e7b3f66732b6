/*
 * Chooses between precise invariant output and culture-formatted output, local or invariant.
 */
namespace NormeRex.Data.Persistence
{
    public enum ExportType
    {
        PreciseInvariant,
        LocalCultureFormatted,
        InvariantCultureFormatted
    }
}
