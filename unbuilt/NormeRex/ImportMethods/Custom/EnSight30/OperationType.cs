/*
 * Lists the operation kinds that drive matrix filtering in OperationData.
 */
namespace NormeRex.ImportMethods.Custom.EnSight30 {
    enum OperationType {
        Imaging,
        LabelFree,
        TimeResolvedFluorescence,
        OtherStandard,
    }
}
