/*
 * A two-state enum whose values are implicit: On is 0, which is also the default, and Off is 1.
 */
namespace ReportExport
{
    internal enum Mode
    {
        On,
        Off,
    }
}
