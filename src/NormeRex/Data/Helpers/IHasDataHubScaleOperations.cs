/*
 * Lets an object expose its scale operations through one property.
 */
namespace NormeRex.Data.Helpers {
    public interface IHasDataHubScaleOperations {
        IDataHubScaleOperations DataHubScaleOperations { get; }
    }
}
