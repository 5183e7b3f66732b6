/*
 * Lists the kinds of data shape a value can take, with None for undefined.
 */
namespace NormeRex.Data {
    public enum DataType {
        None,                   // For undefined types
        Measurements,
        XYPointPairs,
        TwoOrMoreNumbers,
        ListNumeric,
        ListText,
        SingleNumeric
    }                
}
