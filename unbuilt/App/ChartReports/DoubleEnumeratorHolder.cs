/*
 * Keeps one enumerator over doubles in a static field that every caller shares.
 */
#pragma warning disable 1591

namespace App.ChartReports
{
    internal sealed class DoubleEnumeratorHolder
    {
	static internal global::System.Collections.Generic.IEnumerator<double> Values;
    }
}
