/*
 * Casts an object to assay package results, giving null when the object has another type.
 */
namespace App.ChartReports
{
    sealed class AssayResultsCaster
    {
        internal static NormeRex.AssayPackageManager.IAssayPackageResults CastToResults(object value) => value as NormeRex.AssayPackageManager.IAssayPackageResults;
    }
}
