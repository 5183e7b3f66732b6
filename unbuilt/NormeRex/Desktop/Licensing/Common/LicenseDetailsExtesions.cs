/*
 * Checks a license's feature bit flags against a given feature mask.
 */
namespace NormeRex.Desktop.Licensing.Common
{
    public static class LicenseDetailsExtesions
    {
        public static bool HasFeature(
            this LicenseDetails details,
            int featureId
            )
        {
            // Any shared bit counts: Features 6 with featureId 4 gives 4, so true.
            return (details.Features & featureId) > 0;
        }
    }
}
