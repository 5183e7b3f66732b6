/*
 * Holds fixed name strings for range schema data: range and array kinds, units, and the start,
 * step and count fields.
 */
namespace App
{
    internal static class RangeSchemaNames
    {
        public const string Indices = "Indices";
        public const string Units = "Units";
        public const string SingleNumericRange = "SingleNumericRange";
        public const string IndicesRange = "IndicesRange";
        public const string IndicesArray = "IndicesArray";
        public const string Start = "Start";
        public const string Step = "Step";
        public const string Count = "Count";
    }
}
