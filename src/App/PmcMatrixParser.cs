/*
 * Turns the measurement text held in a MatrixEntry into a matrix of positions, choosing a parser
 * by the entry's DataType. Endpoint data becomes one value per position. Kinetic, spectral and
 * z-focus series become lists of 1D values or "x;y" pairs per position. Scan data becomes a 3D
 * grid per position, with the grid taken from an "X:" header line. The width and height given at
 * construction drive position-number conversion, the expected position count, gap filling and
 * layout mapping. Without them, only endpoint data can be parsed, and the overload with out
 * parameters then infers the plate size from the position count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace App
{
  /// <summary>
  /// Parses the measurements results having format specified by NormeRex Utilities Program App.
  /// </summary>
  internal partial class PmcMatrixParser
  {
    /// <summary>
    /// Zero when the culture-only constructor is used; every check treats a value below 1 as
    /// "non-sized".
    /// </summary>
    private readonly int _width;
    private readonly int _height;
    private readonly CultureInfo _provider;
    /// <summary>
    /// Prefix that marks a scan header line, matched case-insensitively in ResolveScanMatrix.
    /// </summary>
    private const string ScanMatrixHeaderStart = "X:";

    public PmcMatrixParser(CultureInfo provider)
    {
      _provider = provider;
    }

    /// <summary>
    /// The culture is set by the chained constructor; the width is validated first, so a bad width
    /// is reported even when the height is also bad.
    /// </summary>
    public PmcMatrixParser(CultureInfo provider, int width, int height) : this(provider)
    {
      if (width < 1)
        throw new ArgumentException($"Only layouts with a positive width are allowed.", nameof(width));
      _width = width;

      if (height < 1)
        throw new ArgumentException($"Only layouts with a positive height are allowed.", nameof(height));
      _height = height;
    }

    /// <summary>
    /// If the width and height are undefined the layout should not be provided because the data dimensions cannot be resolved
    /// It then simply parses the points and creates a pmc data set.
    /// If height and width are defined and layout is provided, than sparse data is expected (data only for not blank positions). If height and width are defined but the layout is not provide than it means that
    /// data for all the positions are provided. In this case the height and width are used to check the dimensions. If no layout is provide than
    /// the concentration points are parsed and assigned to positions sequentially by columns
    /// </summary>
    public IMatrix<double> ParseMatrix(MatrixEntry padPlateMatrix, Container layoutContainer = null, bool isRack = false)
    {
      if (padPlateMatrix == null)
        throw new ArgumentNullException(nameof(padPlateMatrix));

      // Rack position numbers are computed from the width, so rack parsing needs a sized parser.
      if (isRack && _width < 1)
        throw new InvalidOperationException("Layout is not applicable for non-sized measurements.");

      if (layoutContainer != null)
      {
        // Mapping sparse data onto a layout needs width*height slots, so both dimensions must be
        // set.
        if (_width < 1 || _height < 1)
          throw new InvalidOperationException("LayoutContainer is not applicable for non-sized measurements.");
      }

      IMatrix<double> ret = ResolveMatrix(padPlateMatrix, layoutContainer, isRack);
      // Skipped for racks and for non-sized parsers. With a 12x8 parser the result must hold 96
      // positions; sparse endpoint data has already been expanded to 96 by the layout step.
      if (!isRack && _width > 0 && ret.NumPositions != _width * _height)
        throw new DimensionsNotRecognizedException($"Matrix {padPlateMatrix.Name} has invalid dimension. Expected dimension {_width}x{_height}");

      return ret;
    }

    /// <summary>
    /// Takes no layout and infers the dimensions from the parsed position count instead of
    /// validating it.
    /// </summary>
    public IMatrix<double> ParseMatrix(MatrixEntry padPlateMatrix, bool isRack, out int width, out int height) 
    {
      if (padPlateMatrix == null)
        throw new ArgumentNullException(nameof(padPlateMatrix));

      var ret = ResolveMatrix(padPlateMatrix, null, isRack);
      ResolvePlateDims(ret, out width, out height);
      return ret;
    }

    private void ResolvePlateDims(IMatrix<double> matrix, out int width, out int height) 
    {
      var positions = matrix.NumPositions;
      // Tries plate sizes 12i x 8i for i = 1..9, that is 96, 384, 864 and up to 108x72. For
      // example, 384 positions stop at i = 2 and give 24x16.
      for (int i = 1; i < 10; i++) {
        width = 12 * i;
        height = 8 * i;
        if (positions == width * height)
          return;
      }

      // A lone position is reported as 1x1; any other count that is not on the 12x8 ladder throws.
      if (positions == 1) {
        width = height = 1;
        return;
      }

      throw new DimensionsNotRecognizedException("The specified measurements data layout dimensions could not be recognized.");
    }

    private IMatrix<double> ResolveMatrix(MatrixEntry padPlateMatrix, Container layoutContainer, bool isRack = false) 
    {
      try
      {
        switch (padPlateMatrix.DataType)
        {
          case MatrixType.Endpoint:
            return ResolveConcentrationMatrix(padPlateMatrix, layoutContainer, isRack);
          case MatrixType.Spectral:
          case MatrixType.ZFocusScan:
          case MatrixType.Kinetics:
            return ResolveKineticMatrix(padPlateMatrix, layoutContainer, isRack);
          case MatrixType.Scan:
            return ResolveScanMatrix(padPlateMatrix, layoutContainer, isRack);
          default:
            throw new NotSupportedException();
        }
      }
      catch (DimensionsNotRecognizedException)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw new PmcParserException($"Matrix data could not be resolved ({padPlateMatrix.DataType}).", ex);
      }
    }

    /// <summary>
    /// This is the simplest matrix. Only one value per position is expected.
    /// </summary>
    private IMatrix<double> ResolveConcentrationMatrix(MatrixEntry padPlateMatrix, Container layoutContainer, bool isRack = false)
    {
      // Endpoint data must be MatrixDataType.X; other kinds throw, and ResolveMatrix wraps the
      // error.
      if (padPlateMatrix.MatrixDataType != MatrixDataType.X)
        throw new NotSupportedException("This matrix type is not currently supported.");

      var ret = Parse_Single1DPoints(padPlateMatrix.Data);
      // Only plate data is mapped onto the layout; rack results keep their parsed order.
      if (!isRack && layoutContainer != null)
        ret = SynchronizeMatrixWithLayout(ret, layoutContainer);
      return ret;
    }

    private Matrix1D<double> Parse_Single1DPoints(string data)
    {
      // The ArgumentException reaches callers wrapped by ResolveMatrix as a PmcParserException.
      if (String.IsNullOrEmpty(data))
        throw new ArgumentException("Matrix data string is null or empty", nameof(data));

      var points = EnumerateValues(data).SelectMany(ResolveSingle1DPoints);
      // Each token yields exactly one point, so each position holds a single value and the
      // position count equals the token count.
      return new Matrix1D<double>(points.Select(x => new Position1D<double>(new List<double>()) { x }));
    }

    private Matrix1D<double> SynchronizeMatrixWithLayout(Matrix1D<double> padPlateMatrix, Container layoutContainer)
    {
      // Data that already fills width*height is returned as is. Otherwise the k-th parsed value
      // goes to the k-th used layout position, using its 1-based Index. For example, used indices
      // 3 and 7 put value 0 in slot 2 and value 1 in slot 6, and every other slot gets
      // EmptyEndpoint.
      int numPlatePositions = _width * _height;
      if (padPlateMatrix.NumPositions != numPlatePositions)
      {
        var allPositions = Enumerable.Range(0, numPlatePositions).Select(x => Position1D<double>.EmptyEndpoint).ToList();
        var usedPositions = layoutContainer
          .IndexedPositions()
          .Where(position => position.IsUsed)
          .ToList();
        for (var posIndex = 0; posIndex < usedPositions.Count; posIndex++)
        {
          var layoutPos = usedPositions[posIndex];
          var index = (int)layoutPos.Index - 1;
          allPositions[index] = padPlateMatrix[posIndex];
        }

        padPlateMatrix = new Matrix1D<double>(allPositions);
      }

      return padPlateMatrix;
    }

    private Matrix2D<double> SynchronizeMatrixWithLayout(Matrix2D<double> padPlateMatrix, Container layoutContainer)
    {
      int numPlatePositions = _width * _height;
      if (padPlateMatrix.NumPositions != numPlatePositions)
      {
        // Same mapping as the 1D overload, but unfilled slots get Position2D(0, 0) instead of an
        // empty endpoint.
        var allPositions = Enumerable.Repeat(new Position2D<double>(0d, 0d), numPlatePositions).ToList();
        var usedPositions = layoutContainer
          .IndexedPositions()
          .Where(position => position.IsUsed)
          .ToList();
        for (var posIndex = 0; posIndex < usedPositions.Count; posIndex++)
        {
          var layoutPos = usedPositions[posIndex];
          var index = (int)layoutPos.Index - 1;
          allPositions[index] = padPlateMatrix[posIndex];
        }

        padPlateMatrix = new Matrix2D<double>(allPositions);
      }

      return padPlateMatrix;
    }

    /// <summary>
    /// The stream is a position label followed by its values. Parse1DPoints consumes values and
    /// leaves the enumerator on the next label, so each loop pass starts on a label. A repeated
    /// label overwrites the earlier series.
    /// </summary>
    private Matrix1D<double> Parse_Multiple1DPoints(string data, bool isRack = false)
    {
      var allMatrixPoints = new Dictionary<uint, Point1D<double>[]>();

      using (var enumerator = EnumerateValues(data).AsEnumerable().GetEnumerator())
      {
        if (enumerator.MoveNext())
        {
          bool terminated;
          do
          {
            var line = enumerator.Current;
            //  this is a bit sucky because we're parsing position coords in assumption of padPlateDims.
            uint dataPos = (uint)(isRack ? PositionHelpers.ToPositionNumRack(line, _width) : PositionHelpers.ToPositionNum(line, _width, _height));
            var linePoint = Parse1DPoints(enumerator, out terminated);

            allMatrixPoints[dataPos] = linePoint;
          } while (!terminated);
        }
      }

      // A rack's size is the highest position number seen, and lower numbers that never appeared
      // become empty positions. For example, keys 1 and 4 add 2 and 3, giving four positions in
      // order. With no positions at all, Max throws, and ResolveMatrix wraps the error.
      if (isRack)
      {
        var rackSize = allMatrixPoints.Keys.Max();
        for (uint rackPos = 1; rackPos < rackSize; rackPos++)
        {
          if (!allMatrixPoints.ContainsKey(rackPos))
            allMatrixPoints.Add(rackPos, null);
        }

        return new Matrix1D<double>(allMatrixPoints.OrderBy(entry => entry.Key)
          .Select(entry => new Position1D<double>(entry.Value ?? new Point1D<double>[0])));
      }

      // Plates always yield width*height positions in number order 1..N. Missing numbers get empty
      // series, and numbers outside 1..N are dropped.
      var numberOfPositions = _width * _height;
      var ret = new Matrix1D<double>(Enumerable
        .Range(1, numberOfPositions)
        .Select(positionNum => allMatrixPoints.ContainsKey((uint)positionNum) ? allMatrixPoints[(uint)positionNum] : new Point1D<double>[0])
        .Select(points => new Position1D<double>(points)));
      return ret;
    }

    /// <summary>
    /// Mirrors Parse_Multiple1DPoints, with each value an "x;y" pair read by Parse2DPoints.
    /// </summary>
    private Matrix2D<double> Parse_Multiple2DPoints(string data, bool isRack = false)
    {
      var allMatrixPoints = new Dictionary<uint, Point2D<double>[]>();

      using (var enumerator = EnumerateValues(data).AsEnumerable().GetEnumerator())
      {
        if (enumerator.MoveNext())
        {
          bool terminated;
          do
          {
            var line = enumerator.Current;
            //  this is a bit sucky because we're parsing position coords in assumption of padPlateDims.
            uint dataPos = (uint)(isRack ? PositionHelpers.ToPositionNumRack(line, _width) : PositionHelpers.ToPositionNum(line, _width, _height));
            var linePoint = Parse2DPoints(enumerator, out terminated);

            allMatrixPoints[dataPos] = linePoint;
          } while (!terminated);
        }
      }

      if (isRack)
      {
        var rackSize = allMatrixPoints.Keys.Max();
        for (uint rackPos = 1; rackPos < rackSize; rackPos++)
        {
          if (!allMatrixPoints.ContainsKey(rackPos))
            allMatrixPoints.Add(rackPos, null);
        }

        return new Matrix2D<double>(allMatrixPoints.OrderBy(entry => entry.Key)
          .Select(entry => new Position2D<double>(entry.Value ?? new Point2D<double>[0])));
      }

      var ret = new Matrix2D<double>(Enumerable.Range(1, _width * _height)
        .Select(positionNum => allMatrixPoints.ContainsKey((uint)positionNum) ? allMatrixPoints[(uint)positionNum] : new Point2D<double>[0])
        .Select(points => new Position2D<double>(points)));

      return ret;
    }

    /// <summary>
    /// A "-" or a token that is not a number (such as "1/2") becomes an empty point, so each token
    /// still counts as one position.
    /// </summary>
    private IEnumerable<Point1D<double>> ResolveSingle1DPoints(string cCValue)
    {
      if (cCValue.Equals("-"))
        return new[] { Point1D<double>.Empty };

      //  only deals with single concentration value
      if (Double.TryParse(cCValue, NumberStyles.Float, _provider, out var value))
        return new[] { new Point1D<double>(value, false) };

      //  might not have actual concentration number instead something like 1/1, 1/2 etc.
      return new[] { Point1D<double>.Empty };
    }

    /// <summary>
    /// The first MoveNext steps past the current label. A "-" adds an empty point. The first token
    /// that is neither "-" nor a number ends the series and is left as Current for the caller. For
    /// example, tokens "A1 0.1 - 0.3 A2" return [0.1, empty, 0.3] with Current on "A2" and
    /// terminated false. terminated is true only when the stream runs out.
    /// </summary>
    private Point1D<double>[] Parse1DPoints(IEnumerator<string> enumerator, out bool terminated)
    {
      terminated = false;
      var points = new List<Point1D<double>>();
      while (true)
      { 
        if (!enumerator.MoveNext())
        {
          terminated = true;
          break;
        }

        var curveVal = enumerator.Current;
        if (string.Equals(curveVal, "-"))
        {
          points.Add(Point1D<double>.Empty);
          continue;
        }

        //  only deals with single point value
        if (!Double.TryParse(curveVal, NumberStyles.Float, _provider, out double pointVal))
          break;

        points.Add(new Point1D<double>(pointVal, false));
      }

      return points.ToArray();
    }

    private Point2D<double>[] Parse2DPoints(IEnumerator<string> enumerator, out bool terminated) 
    {
      terminated = false;
      var points = new List<Point2D<double>>();
      while (true)
      {
        if (!enumerator.MoveNext())
        {
          terminated = true;
          break;
        }

        var curveVal = enumerator.Current;
        // Empty pieces are dropped, so "0.5;;1.2" still splits into x = 0.5 and y = 1.2; a first
        // or second piece that does not parse ends the series.
        var valueComponents = curveVal.Split( new[]{";"}, StringSplitOptions.RemoveEmptyEntries);

        if (!Double.TryParse(valueComponents[0], NumberStyles.Float, _provider, out double xValue))
          break;

        if (!Double.TryParse(valueComponents[1], NumberStyles.Float, _provider, out double yValue))
          break;

        points.Add(new Point2D<double>(xValue, yValue, false)); 
      }

      return points.ToArray();
    }

    /// <summary>
    /// Kinetic data structure - data sample:
    /// 1 0.2450 0.4443 0.3750 0.0829 0.2287 0.1876 0.1959 0.3700
    /// 1 10.2450 0.4443 0.3750 0.0829 0.2287 0.1876 0.1959 0.3700
    /// 1 20.2450 0.4443 0.3750 0.0829 0.2287 0.1876 0.1959 0.3700 
    /// This is a single row (plate row) kinetic sample with two plate columns in the first row. That is why the first number of each value line is 1.
    /// As a result we get 16 positions having a Position1D.
    /// </summary>
    private IMatrix<double> ResolveKineticMatrix(MatrixEntry padPlateMatrix, Container layoutContainer, bool isRack = false) 
    {
      // Position labels and plate padding both need the dimensions, so non-sized parsers are
      // rejected here.
      if (_width < 1 || _height < 1)
        throw new DimensionsNotRecognizedException("Dimensions resolving for kinetic measurements is not supported.");

      var hasLayoutContainer = layoutContainer != null;
      IMatrix<double> ret;
      switch (padPlateMatrix.MatrixDataType)
      {
        case MatrixDataType.X:
          ret = Parse_Multiple1DPoints(padPlateMatrix.Data, isRack);
          if (!isRack && hasLayoutContainer)
            ret = SynchronizeMatrixWithLayout((Matrix1D<double>)ret, layoutContainer);
          break;
        case MatrixDataType.XY:
          ret = Parse_Multiple2DPoints(padPlateMatrix.Data, isRack);
          // Like the 1D branch, rack data is not synchronized with the layout.
          if (!isRack && hasLayoutContainer)
            ret = SynchronizeMatrixWithLayout((Matrix2D<double>)ret, layoutContainer);
          break;
        default:
          throw new NotSupportedException("This matrix type is not currently supported.");
      }

      return ret;
    }

    private IMatrix<double> ResolveScanMatrix(MatrixEntry padPlateMatrix, Container layoutContainer, bool isRack) 
    {
      // The stream can hold "Indices" lines, an "X:" header with the x and y index lists, and
      // position blocks. Each position must carry one value per (x, y) grid cell. For example, 3 x
      // indices and 2 y indices require 6 values per position.
      ValidateDims();

      var numberOfPositions = _width * _height;
      var buffer = new Dictionary<int, Point1D<double>[]>();
      var xAxisMeasures = new List<Point2D<double>>();
      // Used when no header line appears. Until a header is read, xAxisMeasures is empty, so any
      // position that carries values fails the count check.
      ScanMatrixHeader matrixHeader = ScanMatrixHeaderHolder.ScanMatrixHeader;

      using (var enumerator = EnumerateValues(padPlateMatrix.Data).AsEnumerable().GetEnumerator())
      {
        if (enumerator.MoveNext())
        {
          while (true)
          {
            var currentLine = enumerator.Current;
            // A null token or an Indices line is skipped; reading stops when the stream ends on
            // such a line.
            if (currentLine?.Equals("Indices", StringComparison.CurrentCultureIgnoreCase) ?? true)
            {
              if (!enumerator.MoveNext())
                break;
              continue;
            }

            // A later header replaces the grid for the positions that follow it.
            if (currentLine.StartsWith(ScanMatrixHeaderStart, StringComparison.CurrentCultureIgnoreCase))
            {
              matrixHeader = new ScanMatrixHeaderParser(_provider).Parse(currentLine);
              xAxisMeasures = GetXAxisMeasures(matrixHeader);

              if (!enumerator.MoveNext())
                break;
              continue;
            }

            var position = isRack ? PositionHelpers.ToPositionNumRack(currentLine, _width) : PositionHelpers.ToPositionNum(currentLine, _width, _height);
            var points = Parse1DPoints(enumerator, out var terminated);
            // Any value count that differs from the grid size throws, whether the position has
            // more or fewer values.
            if (xAxisMeasures.Count != points.Length)
              throw new PmcParserException("The input does not contain a valid data. The position contains fewer points than expected.", FailureHolder.Failure);

            // A repeated position overwrites the earlier block.
            buffer[position] = points;
            if (terminated)
              break;
          }
        }
      }

      FillBufferGaps(isRack, buffer, numberOfPositions);
      IReadOnlyList<Position3D<double>> positions = ResolvePositions(buffer, isRack, xAxisMeasures);
      var matrix = CreateScanMatrix(positions, matrixHeader);

      // Unlike the endpoint and kinetic paths, this layout step runs for racks as well.
      if (layoutContainer == null)
        return matrix;

      return SynchronizeMatrixWithLayout(matrix, layoutContainer);
    }

    private static void FillBufferGaps(bool isRack, Dictionary<int, Point1D<double>[]> buffer, int numberOfPositions)
    {
      // The upper bound is the highest key for racks, where an empty buffer makes Max throw, and
      // width*height for plates. Gaps become null, which ResolvePositions expands to empty points.
      for (var i = 1; i <= (isRack ? buffer.Max(entry => entry.Key) : numberOfPositions); i++)
      {
        if (!buffer.ContainsKey(i))
          buffer[i] = null;
      }
    }

    private IReadOnlyList<Position3D<double>> ResolvePositions(Dictionary<int, Point1D<double>[]> buffer, bool isRack, List<Point2D<double>> xAxisMeasures) 
    {
      // For racks with positions numbered from 1, gap filling leaves every key from 1 to the
      // highest, so Count equals the highest position number.
      var numberOfPositions = isRack ? buffer.Count : _width * _height;
      var result = new List<Position3D<double>>();
      for (var positionIndex = 1; positionIndex <= numberOfPositions; positionIndex++)
      {
        // A gap position receives one empty point per grid cell, so every position has the full
        // grid.
        var positions1D = buffer[positionIndex] ?? Enumerable.Repeat(Point1D<double>.Empty, xAxisMeasures.Count).ToArray();
        var positions3D = new List<Point3D<double>>();

        for (var ptIndex = 0; ptIndex < positions1D.Length; ptIndex++)
        {
          var point2D = xAxisMeasures[ptIndex];
          var point1D = positions1D[ptIndex];
          // An empty value still keeps its grid X and Y, with no Z value.
          positions3D.Add(!point1D.HasValue
            ? Point3D<double>.CreateEmpty(point2D.X, point2D.Y)
            : new Point3D<double>(point2D.X, point2D.Y, point1D.Value, false));
        }

        result.Add(new Position3D<double>(positions3D));
      }

      return result;
    }

    private Matrix3D<double> CreateScanMatrix(IReadOnlyList<Position3D<double>> positions, ScanMatrixHeader matrixHeader)
    {
      // The x and y index counts and the units come from the last header read, or from the
      // holder's default header.
      return new Matrix3D<double>(positions, matrixHeader.XIndices.Length, matrixHeader.YIndices.Length, matrixHeader.Units);
    }

    /// <summary>
    /// Y is the outer loop, so a position's values run along x first: (x1,y1), (x2,y1), (x3,y1),
    /// (x1,y2), and so on.
    /// </summary>
    private List<Point2D<double>> GetXAxisMeasures(ScanMatrixHeader matrixHeader) 
    {
      var result = new List<Point2D<double>>();

      var yMeasures = matrixHeader.YIndices;
      foreach (var yMeasure in yMeasures)
      {
        var xMeasures = matrixHeader.XIndices;
        foreach (var xMeasure in xMeasures)
          result.Add(new Point2D<double>(xMeasure, yMeasure, false));
      }

      return result;
    }

    /// <summary>
    /// Unlike the 1D and 2D overloads, this does not remap anything. When the position count
    /// differs from width*height, it overwrites each unused layout position (Index - 1) in place
    /// with Position3D(0, 0, 0). Plate scans already have width*height positions, so they come back
    /// unchanged.
    /// </summary>
    private Matrix3D<double> SynchronizeMatrixWithLayout(Matrix3D<double> padPlateMatrix, Container layoutContainer) 
    {
      var numPlatePositions = _width * _height;
      if (padPlateMatrix.NumPositions != numPlatePositions)
      {
        foreach (var lcPosAssoc in layoutContainer.IndexedPositions())
        {
          if (!lcPosAssoc.IsUsed)
          {
            var index = (int)lcPosAssoc.Index - 1;
            padPlateMatrix[index] = new Position3D<double>(0d, 0d, 0d);
          }
        }
      }

      return padPlateMatrix;
    }

    /// <summary>
    /// Called before any scan parsing, so non-sized parsers fail with a dimension error rather than
    /// a parse error.
    /// </summary>
    private void ValidateDims()
    {
      if (_width < 1 || _height < 1)
        throw new DimensionsNotRecognizedException("Dimensions resolving for scan measurements is not supported.");
    }
  }
}
