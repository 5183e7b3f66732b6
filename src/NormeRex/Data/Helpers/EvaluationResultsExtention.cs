/*
 * Filters an evaluation result's flagged points and positions down to one container and matrix,
 * gathers transform output variables per container, and rebuilds numeric containers with flag
 * marks. ApplyFlaggedInfo walks each container and matrix with zero-based counters and turns them
 * into one-based indices for the two filter methods. It parses the comma-separated id lists those
 * methods return and passes them to GenerateFlaggedMatrix, which picks a 1D or 2D builder. The
 * builders copy each point's values into new points and positions and set flags from the parsed
 * ids, so new containers are returned.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

#endregion

namespace NormeRex.Data.Helpers
{
  public static class EvaluationResultsExtention
  {
    /// <summary>
    /// Both indices are one-based, and an entry with no container or matrix given counts as
    /// container 1 or matrix 1. For example, an entry with no container and Matrix = 2 matches only
    /// the call (1, 2). A null Points collection gives an empty list, so callers can enumerate the
    /// result without a null check.
    /// </summary>
    public static List<EvaluationResultsFlaggedPoints> GetFlaggedPoints(this EvaluationResults evalResults, int uContIndex,
                                                                        int uMatrixIndex)
    {
      return evalResults.Flagged.Points?.Where(expr => (expr.ContainerSpecified && expr.Container == uContIndex ||
                                                        !expr.ContainerSpecified && uContIndex == 1) &&
                                                       (expr.MatrixSpecified && expr.Matrix == uMatrixIndex ||
                                                        !expr.MatrixSpecified && uMatrixIndex == 1)).ToList() ??
             new List<EvaluationResultsFlaggedPoints>();
    }

    /// <summary>
    /// Matches entries to the container and matrix by the same rules as GetFlaggedPoints, including
    /// the default of 1 for an index that is not given and the empty list when Positions is null.
    /// </summary>
    public static List<EvaluationResultsFlaggedPositions> GetFlaggedPositions(this EvaluationResults evalResults,
                                                                              int uContIndex, int uMatrixIndex)
    {
      return evalResults.Flagged.Positions?.Where(expr => (expr.ContainerSpecified && expr.Container == uContIndex ||
                                                           !expr.ContainerSpecified && uContIndex == 1) &&
                                                          (expr.MatrixSpecified && expr.Matrix == uMatrixIndex ||
                                                           !expr.MatrixSpecified && uMatrixIndex == 1)).ToList() ??
             new List<EvaluationResultsFlaggedPositions>();
    }

    /// <summary>
    /// Maps ReferenceName to Value for variables whose ContainerIndex equals the argument; when
    /// several share a name, the first in list order is kept.
    /// </summary>
    public static Dictionary<string, double> GetTOVsForContainer(this EvaluationResults evalResults, int uContIndex)
    {
      ICollection<EvaluationResultsVariable> tovsContainer =
        evalResults.TransformOutputVariables.Where(expr => expr.ContainerIndex == uContIndex).ToList();
      Dictionary<string, double> tovsForContainer = new Dictionary<string, double>();
      // The Where filter is deferred and runs per item as the loop adds keys, so it sees names
      // added earlier and skips duplicates instead of letting Add throw.
      foreach (var tov in tovsContainer.Where(tov => !tovsForContainer.ContainsKey(tov.ReferenceName)))
        tovsForContainer.Add(tov.ReferenceName, tov.Value);
      return tovsForContainer;
    }

    public static Containers<double> ApplyFlaggedInfo(this EvaluationResults evalResults,
      Containers<double> containers)
    {
      List<Container<double>> result = new List<Container<double>>();
      for (int iContCounter = 0; iContCounter < containers.Count; iContCounter++)
      {
        var container = containers[iContCounter];
        var containerFlaggedMatrices = new List<IMatrix<double>>();
        for (int iMatrixCounter = 0; iMatrixCounter < container.Count; iMatrixCounter++)
        {
          var matrix = container[iMatrixCounter];
          // The counters are shifted by one because flag entries use one-based container and
          // matrix indices, and unspecified indices match only index 1.
          List<EvaluationResultsFlaggedPositions> matrixFlaggedPositions = evalResults.GetFlaggedPositions(
            iContCounter + 1, iMatrixCounter + 1);
          // Each Value is a comma-separated list of one-based position ids, so entries "2,5" and
          // "7" flatten to [2, 5, 7]; a non-numeric part makes Convert.ToInt32 throw.
          List<int> flaggedPositions =
            matrixFlaggedPositions.SelectMany(x => x.Value.Split(',').Select(y => Convert.ToInt32(y))).ToList();
          // Keys are one-based position ids and values are their flagged one-based point ids; two
          // entries with the same PosId for this matrix make ToDictionary throw.
          Dictionary<int, List<int>> flaggedPoints = evalResults.GetFlaggedPoints(
            iContCounter + 1, iMatrixCounter + 1).ToDictionary(x => x.PosId, v => v.Points.Split(',').Select(y => Convert.ToInt32(y)).ToList());

          var transformedMmatrix = GenerateFlaggedMatrix(matrix, flaggedPositions, flaggedPoints);

          containerFlaggedMatrices.Add(transformedMmatrix);
        }
        result.Add(new Container<double>(containerFlaggedMatrices));
      }
      return new Containers<double>(result, null);
    }

    /// <summary>
    /// Any IMatrix that is neither Matrix1D nor Matrix2D raises ArgumentException, which aborts the
    /// whole ApplyFlaggedInfo call.
    /// </summary>
    static IMatrix<double> GenerateFlaggedMatrix(IMatrix<double> matrix, List<int> flaggedPositions,
                                                 Dictionary<int, List<int>> flaggedPoints)
    {
      if (matrix as Matrix1D<double> != null)
        return GenerateFlaggedMatrix1D((Matrix1D<double>) matrix, flaggedPositions, flaggedPoints);
      if (matrix as Matrix2D<double> != null)
        return GenerateFlaggedMatrix2D((Matrix2D<double>) matrix, flaggedPositions, flaggedPoints);
      throw new ArgumentException("Cannot perform export for non endpoint matrix ");
    }

    /// <summary>
    /// Ids are counter + 1, so an entry with PosId 3 and Points "1,4" marks the first and fourth
    /// points of the third position. Each point keeps its X and Y.
    /// </summary>
    static IMatrix<double> GenerateFlaggedMatrix2D(Matrix2D<double> matrix, List<int> flaggedPositions,
      Dictionary<int, List<int>> flaggedPoints)
    {
      List<Position2D<double>> flaggedPositions2D = new List<Position2D<double>>(matrix.Count);
      for (int iPositionCounter = 0; iPositionCounter < matrix.Count; iPositionCounter++)
      {
        int posId = iPositionCounter + 1;
        var position = matrix[iPositionCounter];
        List<Point2D<double>> flaggedPoints2D = new List<Point2D<double>>(position.Count);
        for (int iPointCounter = 0; iPointCounter < position.Count; iPointCounter++)
        {
          int pointId = iPointCounter + 1;
          var point = position[iPointCounter];
          if (flaggedPoints.ContainsKey(posId) && flaggedPoints[posId].Contains(pointId))
            flaggedPoints2D.Add(new Point2D<double>(point.X, point.Y, true));
          else
            flaggedPoints2D.Add(new Point2D<double>(point.X, point.Y, false));
        }
        // The position starts empty and is filled by AddRange, so it holds exactly the rebuilt
        // points in their original order.
        var xmlPosition = new Position2D<double>(Enumerable.Empty<Point2D<double>>());
        xmlPosition.AddRange(flaggedPoints2D);

        // Position flags come only from the flagged position list; flagged points inside a
        // position do not set this.
        if (flaggedPositions.Contains(posId))
          xmlPosition.IsFlagged = true;
        flaggedPositions2D.Add(xmlPosition);
      }
      return new Matrix2D<double>(flaggedPositions2D);
    }

    /// <summary>
    /// Works like the 2D builder but copies the single Value of each point.
    /// </summary>
    static IMatrix<double> GenerateFlaggedMatrix1D(Matrix1D<double> matrix, List<int> flaggedPositions,
      Dictionary<int, List<int>> flaggedPoints)
    {
      List<Position1D<double>> flaggedPositions1D = new List<Position1D<double>>(matrix.Count);
      for (int iPositionCounter = 0; iPositionCounter < matrix.Count; iPositionCounter++)
      {
        int posId = iPositionCounter + 1;
        var position = matrix[iPositionCounter];
        List<Point1D<double>> flaggedPoints1D = new List<Point1D<double>>(position.Count);
        for (int iPointCounter = 0; iPointCounter < position.Count; iPointCounter++)
        {
          int pointId = iPointCounter + 1;
          var point = position[iPointCounter];
          if (flaggedPoints.ContainsKey(posId) && flaggedPoints[posId].Contains(pointId))
            flaggedPoints1D.Add(new Point1D<double>(point.Value, true));
          else
            flaggedPoints1D.Add(new Point1D<double>(point.Value, false));
        }
        var xmlPosition = new Position1D<double>(Enumerable.Empty<double>());
        xmlPosition.AddRange(flaggedPoints1D);

        if (flaggedPositions.Contains(posId))
          xmlPosition.IsFlagged = true;
        flaggedPositions1D.Add(xmlPosition);
      }
      return new Matrix1D<double>(flaggedPositions1D);
    }
  }
}
