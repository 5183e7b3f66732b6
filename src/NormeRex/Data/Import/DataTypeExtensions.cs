/*
 * Classifies DataType values into list, numeric and text kinds for import code.
 */
using System;

namespace NormeRex.Data.Import
{
    public static class DataTypeExtensions
    {
        public static Boolean IsList(this DataType dataType)
        {
            return dataType == DataType.ListNumeric || dataType == DataType.ListText;
        }

        public static Boolean IsNumericList(this DataType dataType)
        {
            // This is also true for SingleNumeric, so it means "numeric" and not only numeric
            // lists.
            return dataType == DataType.ListNumeric || dataType == DataType.SingleNumeric;
        }

        public static Boolean IsText(this DataType dataType)
        {
            return dataType == DataType.ListText;
        }
    }
}
