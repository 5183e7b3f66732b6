/*
 * Keeps one enumerator of name strings in a static field shared by the whole assembly.
 */
#pragma warning disable 1591

namespace App.ChartReports
{
    internal sealed class StringEnumeratorHolder
    {
	static internal global::System.Collections.Generic.IEnumerator<string> Names;
    }
}
