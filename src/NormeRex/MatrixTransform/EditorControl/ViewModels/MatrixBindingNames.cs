
/*
 * Holds the string names used for matrix bindings, split into single kinds and multiple kinds.
 */
namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal static class MatrixBindingNames
    {
        public const string SingleEndpoint = "Endpoint";
        public const string SingleKineticOrScan = "KineticOrScan";
        /// <summary>
        /// The stored text is FieldNumerical, not the constant's own name.
        /// </summary>
        public const string SingleFieldNumeric = "FieldNumerical";
        public const string SingleFieldString = "FieldString";
        /// <summary>
        /// Each multiple-kind name contains a space, unlike every single-kind name.
        /// </summary>
        public const string MultipleEndpoint = "Multiple Endpoint";
        public const string MultipleNumerical = "Multiple Numerical";
        public const string MultipleField = "Multiple Field";
        public const string MultipleAny = "Multiple Any";
    }
}
