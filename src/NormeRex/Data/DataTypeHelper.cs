/*
 * Extension predicates that classify a DataType by comparing it with fixed enum members, returning
 * false for any member not listed.
 */
namespace NormeRex.Data
{
    public static class DataTypeHelper
    {
        public static bool IsList(this DataType dataType)
        {
            return dataType == DataType.ListNumeric || dataType == DataType.ListText;
        }

        public static bool IsNumericList(this DataType dataType)
        {
            // Also true for SingleNumeric, not only ListNumeric.
            return dataType == DataType.ListNumeric || dataType == DataType.SingleNumeric;
        }

        public static bool IsText(this DataType dataType)
        {
			return dataType == DataType.ListText;
		}
    }
}
