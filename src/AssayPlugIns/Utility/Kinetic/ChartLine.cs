/*
 * Holds an immutable line segment given by two endpoints, which ChartElements reads to draw
 * two-point series.
 */
namespace AssayPlugIns.Utility.Kinetic
{
  public class ChartLine
  {
    private readonly double _x1;
    private readonly double _x2;
    private readonly double _y1;
    private readonly double _y2;

    /// <summary>
    /// Arguments come in point order (x1, y1, then x2, y2), which differs from the field order.
    /// </summary>
    public ChartLine(double x1, double y1, double x2, double y2)
    {
      _x1 = x1;
      _x2 = x2;
      _y1 = y1;
      _y2 = y2;
    }

    public double X1 { get { return _x1; } }
    public double X2 { get { return _x2; } }
    public double Y1 { get { return _y1; } }
    public double Y2 { get { return _y2; } }

    /// <summary>
    /// Builds a segment at a single x running from y1 to y2, so VerticalLine(5, 0, 10) goes from
    /// (5,0) to (5,10).
    /// </summary>
    public static ChartLine VerticalLine(double x, double y1, double y2)
    {
      return new ChartLine(x, y1, x, y2);
    }
  }
}
