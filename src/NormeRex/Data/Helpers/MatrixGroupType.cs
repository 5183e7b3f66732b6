using System;

namespace NormeRex.Data.Helpers
{
    /// <summary>
    /// Represents the matrix data type, number of source matrices and number of fields.
    /// </summary>
    [Flags]
    public enum MatrixGroupType
    {
        /// <summary>
        /// Unknown flag, all bits are zero.
        /// </summary>
        None = 0,

        /// <summary>
        /// X (+Y) matrix created from a single field (column or row) of endpoint numeric data values.
        /// </summary>
        SingleEndpoint = 0x1,

        /// <summary>
        /// X (+Y) matrix created from a single field (column or row) of kinetic or scan data values.
        /// </summary>
        SingleKineticOrScan = 0x2,

        /// <summary>
        /// X matrix created from a single field (column or row) of numeric values.
        /// </summary>
        SingleFieldNumeric = 0x4,

        /// <summary>
        /// X (+Y) matrix created from a single field (column or row) of string data values.
        /// </summary>
        SingleFieldString = 0x8,

        /// <summary>
        /// X (+Y) matrix created from more than one field (in the same natural source matrix) of endpoint values.
        /// </summary>
        MultipleEndpoint = 0x10,

        /// <summary>
        /// X (+Y) matrix created from more than one field (in the same natural source matrix) of kinetic or scan values.
        /// </summary>
        MultipleKineticOrScan = 0x20,

        /// <summary>
        /// X (+Y) matrix created from more than one field (in the same natural source matrix) of numeric values.
        /// </summary>
        MultipleNumeric = MultipleEndpoint | MultipleKineticOrScan,

        /// <summary>
        /// X (+Y) matrix created from more than one field (in the same natural source matrix) of any data type.
        /// </summary>
        MultipleField = 0x40,

        /// <summary>
        /// X (+Y) matrix created from more than one field (in the same natural source matrix) of any data type.
        /// </summary>
        MultipleAny = MultipleNumeric | MultipleField,
    }
}
