/*
 * A two-value enum where Portrait is 0, which is also the default, and Landscape is 1.
 */
namespace ReportExport
{
    internal enum Orientation2
    {
        Portrait,
        Landscape,
    }
}
