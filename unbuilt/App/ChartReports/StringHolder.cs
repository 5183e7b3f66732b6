/*
 * Keeps a single label string in a static field, which is null until some code assigns it.
 */
#pragma warning disable 1591

namespace App.ChartReports
{
    internal sealed class StringHolder
    {
	static internal string Label;
    }
}
