
/*
 * Holds an operation's parsed details, its order and its properties, and decides once, at
 * construction, whether the operation's data is plate data. IsMatch compares these three values
 * with an ImportOperation to find the declaration that describes it.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class OperationDeclaration.
    /// </summary>
    internal class OperationDeclaration
    {
        public OperationDeclaration(OperationDetails details, int order, OperationProperties properties)
        {
            Details = details;
            Order = order;
            Properties = properties;
            IsPlate = GetIfOperationIsFromPlate(Details, Properties);
        }
        public OperationDetails Details { get; }
        public int Order { get; }
        public OperationProperties Properties { get; }
        public bool IsPlate { get; }

        private static bool GetIfOperationIsFromPlate(OperationDetails details, OperationProperties properties)
        {
            // End-point operations are always plate data. A scan is plate data only when its
            // measurement mode is exactly "Band", compared case-sensitively, so a null mode gives
            // false. Every other type is not plate data.
            switch (details.Type)
            {
                case MeasurementType.EndPoint:
                    return true;
                case MeasurementType.Scan:
                    return properties.MeasurementMode == "Band";
            }
            return false;
        }
        /// <summary>
        /// A null operation never matches. Details are compared with ==, so the result follows the
        /// == operator of OperationDetails.
        /// </summary>
        public bool IsMatch(ImportOperation operation)
            => operation != null &&
               Details == operation.Details &&
               IsPlate == operation.IsPlateData &&
               Order == operation.OperationOrder;
    }
}
