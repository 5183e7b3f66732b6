using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;

namespace NormeRex.Desktop.PlateCanvas
{
    /// <summary>
    /// One well's XYZ scan as the plate canvas shows it (<see cref="XYZCellControl"/>): its points laid out row by row,
    /// <c>columns</c> to a row (the matrix's position width), each shaded by where its Z lies between the scale's
    /// minimum and maximum (0 at the minimum, 1 at the maximum). Flagged points and points without a value have no shade.
    /// </summary>
    public class XYZHeatmapCellViewModel
    {
        public XYZHeatmapCellViewModel(Position3D<double> position, int columns, double min, double max)
        {
            Columns = Math.Max(1, columns);

            var points = position ?? Enumerable.Empty<Point3D<double>>();
            Cells = points.Select((point, index) => new XYZHeatmapCell(index / Columns, index % Columns, Shade(point, min, max))).ToList();
            Rows = (Cells.Count + Columns - 1) / Columns;
        }

        public int Columns { get; }

        public int Rows { get; }

        public IReadOnlyList<XYZHeatmapCell> Cells { get; }

        private static double? Shade(Point3D<double> point, double min, double max)
        {
            if (point == null || point.IsFlagged || !point.HasValue)
            {
                return null;
            }

            var range = max - min;
            if (range <= 0)
            {
                return 0;
            }

            return Math.Max(0, Math.Min(1, (point.Z - min) / range));
        }
    }

    /// <summary>
    /// A point of the heat map: its row and column in the well and its shade (null: flagged or no value).
    /// </summary>
    public class XYZHeatmapCell
    {
        public XYZHeatmapCell(int row, int column, double? shade)
        {
            Row = row;
            Column = column;
            Shade = shade;
        }

        public int Row { get; }

        public int Column { get; }

        public double? Shade { get; }
    }
}
