/*
 * Sets the X-axis time view per transform or matrix; matrix ids are int when updating but string
 * when reading.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Data.Helpers {
    public interface IDataHubScaleOperations {
        void UpdateScale(int transformId, MatrixXAxisTimeViewType assayMatrixXAxisTimeViewType);
        void UpdateMeasurementsScale(int matrixId, MatrixXAxisTimeViewType assayMatrixXAxisTimeViewType);
        MatrixXAxisTimeViewType? GetMeasurementScale(string matrixId);
    }
}
