/*
 * Reduces the filtered XYZ points of each used z position to a single value, filling a
 * one-dimensional endpoint matrix with one entry per position. GetCalculatedMatrix handles
 * unmeasured and flagged input positions before asking the base class for points. Derived classes
 * supply the reduction in CalcData, and Calculate turns any exception it throws into a
 * configuration error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.Data.Analysis;
using NormeRex.Data.Helpers;

namespace NormeRex.Analysis.Transforms.XYZInputTransforms
{
    public abstract class XYZReductionBase<T> : XYZInputBase<T>
        where T : ScanBase
    {       
        protected abstract double CalcData(IReadOnlyList<XYZDataPoint> dataPoints);
        

        protected XYZReductionBase(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext)
        {
        }

        protected override IMatrix<double> GetCalculatedMatrix(Matrix3D<double> matrix)
        {
            Matrix1D<double> output = matrix.GetEmptyEndpointMatrix();

            foreach (var position in GetAllUsedPositions())
            {
                // Each position writes to its own log, and the base class also writes to that log
                // while it builds the points.
                CurrentLog = GetPositionLog(position);

                switch (PositionHelpers.GetPositionDataState(matrix[position]))
                {
                    case PositionDataState.NotMeasured:
                        CurrentLog.Write("The output position is empty based on the input.");
                        continue;
                    case PositionDataState.Flagged:
                        // A flagged input position becomes a flagged output position without any
                        // calculation.
                        output[position].IsFlagged = true;
                        CurrentLog.Write("The position is flagged based on the input.");
                        continue;
                    default:
                        break;
                }

                var dataPoints = CalculateDataPointsForPositions(matrix, position);

                // CalcData runs only when at least one in-range point is not flagged. Otherwise
                // the output position stays empty, yet "Position calculated" is still logged.
                if (dataPoints.Count(dataPoint => !dataPoint.IsFlagged) > 0)
                {
                    double calculatedValue = Calculate(dataPoints);

                    output[position] = new Position1D<double>(calculatedValue);
                }
                else
                {
                    CurrentLog.Write("Position is empty. No used input points in the specified range.");
                }

                CurrentLog.Write("Position calculated");
            }

            return output;
        }

        private double Calculate(IReadOnlyList<XYZDataPoint> dataPoints)
        {
            try
            {
                return CalcData(dataPoints);
            }
            catch (Exception exception)
            {
                // The log records the inner exception's message when there is one; the caller gets
                // a configuration exception that names the transform and gives its 1-based index.
                NormeRex.Common.Logger.Error(exception.InnerException?.Message ?? exception.Message, exception);
                var message = "Unexpected calculation error. Please see details in a log file.";
                CurrentLog.Write(message, CalculationLogLevel.Error);
                throw new InvalidTransformConfigurationException(
                    message,
                    TransformsInformation.DictionaryInfo[Transform.ClassName].DisplayName,
                    ZTransformIndex + 1);
            }
        }

        protected override TransformSettingsExcludedResults GetExcludedResults()
        {
            // The settings of these transforms exclude no results.
            return TransformSettingsExcludedResults.None;
        }
    }
}
