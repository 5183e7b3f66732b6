/*
 * Declares seven data kinds; None equals zero, so it is default(DataType).
 */
namespace NormeRex.Data.Import;

public enum DataType
{
    None,
    Measurements,
    XYPointPairs,
    TwoOrMoreNumbers,
    ListNumeric,
    ListText,
    SingleNumeric
}
