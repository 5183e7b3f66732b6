using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{

   /// <summary>
   /// Base class for XY transforms that use an XYRanged input together with a Y range input.
   /// </summary>
   internal abstract class XYPositionTransformBase<TConfigXml> : XYRangeTransformBase<TConfigXml>
      where TConfigXml : XYRangedBase
   {

      /// <summary>
      /// Abstract method to be used by a derived class to perform a transform on the input points of a position.
      /// </summary>
      /// <param name="outputMatrix">The output matrix, to which calculated values should be set.</param>
      /// <param name="position">The position being processed.</param>
      /// <param name="inputPoints">The list of input points for the position.</param>
      /// <param name="yRangePoints">The list of Y range points for the position.</param>
      protected abstract void ApplyCalculatedPoint(IMatrix<double> outputMatrix, int position, IReadOnlyList<XYDataPoint> inputPoints, IReadOnlyList<XYDataPoint> yRangePoints);

      /// <summary>
      /// Initializes a new instance of this class.
      /// </summary>
      protected XYPositionTransformBase(Transform transform, ITransformContext context)
         : base(transform, context)
      {
      }

      /// <summary>
      /// The transform needs both inputs, so the single-matrix path is not supported.
      /// </summary>
      protected override IMatrix<double> TransformMatrix(IMatrix<double> matrix)
      {
         throw new System.NotSupportedException();
      }

      /// <summary>
      /// Produces one output matrix from two inputs: index 0 holds the input points and index 1 the
      /// Y range points. Callers must supply at least two matrices in that order.
      /// </summary>
      protected override IEnumerable<IMatrix<double>> SelectOutputMatrices(IReadOnlyList<IMatrix<double>> inputMatrices)
      {
         var inPts = inputMatrices[0];
         var outYRange = inputMatrices[1];

         var outPts = CreateOutputMatrix(inPts);

         // iterate only over used wells
         foreach (var position in this.GetAllUsedPositions())
         {
            this.CurrentLog = GetPositionLog(position);

            var inPtsPosition = inPts[position];
            var outYRangePosition = outYRange[position];
            var outPtsPosition = outPts[position];

            // Only process positions accepted for both the input points and the Y range
            if (ShouldProcessPosition(inPtsPosition, outPtsPosition) && ShouldProcessPosition(outYRangePosition, outPtsPosition))
            {
               // The Z index of each input matrix is passed so that range filtering reads the
               // layer matching that matrix.
               var currentOutInPointList = GetPointsInRange(inPtsPosition, InputMatrices[0].ZIndex, position, false); // input points
               var currentOutYRangePointList = GetPointsInRange(outYRangePosition, InputMatrices[1].ZIndex, position, false); // Y range points

               // Each list needs at least one calculable point before the derived class runs.
               // Otherwise the position is only logged and its output keeps the flagged copy's
               // values.
               if (currentOutInPointList.Any(p => p.IsCalculable) && currentOutYRangePointList.Any(p => p.IsCalculable))
               {
                  ApplyCalculatedPoint(outPts, position, currentOutInPointList, currentOutYRangePointList);
               }
               else
               {
                  this.CurrentLog.Write("All input points are either flagged or out of range", CalculationLogLevel.Detailed);
               }
               // This is written whether or not a calculation ran, so every accepted position ends
               // its log with this line.
               this.CurrentLog.Write("Position calculated", CalculationLogLevel.Detailed);
            }
         }
         // This runs after the loop so that it sees every position, including unused ones that
         // were never visited.
         FlagEmptyPositions(outPts);
         return new[] {outPts};
      }

      /// <summary>
      /// Creates the output matrix as a flagged copy of the input matrix.
      /// </summary>
      /// <param name="inputMatrix">The input points matrix.</param>
      /// <returns>The output matrix.</returns>
      protected virtual IMatrix<double> CreateOutputMatrix(IMatrix<double> inputMatrix)
      {
         // The output starts as a flagged copy, so positions the derived class never writes keep
         // their copied flags.
         return GetOutputMatrixFactory().CreateFlagged<IMatrix<double>>(inputMatrix); // just a flagged copy of the input matrix
      }

   }

}
