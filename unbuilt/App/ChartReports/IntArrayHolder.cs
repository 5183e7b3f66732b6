/*
 * Stores a single int array of indexes in a static field for shared use.
 */
#pragma warning disable 1591

namespace App.ChartReports
{
    internal sealed class IntArrayHolder
    {
	static internal int[] Indexes;
    }
}
