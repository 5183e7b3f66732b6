namespace Accessors
{
    internal static class MatrixNumericalFormattingEqualityChecker
    {
        /// <summary>
        /// Two formattings are equal when both are missing, or when they have the same type and
        /// precision.
        /// </summary>
        internal static bool AreEqual(NormeRex.Data.Xml.MatrixNumericalFormatting first, NormeRex.Data.Xml.MatrixNumericalFormatting second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            return first != null && second != null && first.Type == second.Type && first.Precision == second.Precision;
        }
    }
}
