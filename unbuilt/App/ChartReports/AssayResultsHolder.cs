/*
 * Holds one assay package results value in a static field shared across the assembly.
 */
#pragma warning disable 1591

namespace App.ChartReports
{
    internal sealed class AssayResultsHolder
    {
	static internal global::NormeRex.AssayPackageManager.IAssayPackageResults Results;
    }
}
