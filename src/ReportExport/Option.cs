/*
 * A four-value enum with implicit numbering from First, which is 0, through Fourth, which is 3.
 */
namespace ReportExport
{
    internal enum Option
    {
        First,
        Second,
        Third,
        Fourth,
    }
}
