// Stand-in for SpreadsheetGear (not served): the shapes of a worksheet are its pictures as ClosedXML reads them (ClosedXML
// keeps no charts, so no shape has a chart); sizes in points.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;
using SpreadsheetGear.Charts;

namespace SpreadsheetGear.Shapes
{
    internal sealed class ShapeCollection : IShapes, IShapeRange
    {
        private readonly List<IShape> shapes;

        public ShapeCollection(Worksheet sheet)
        {
            shapes = sheet.Sheet.Pictures.Select(p => (IShape)new PictureShape(sheet, p)).ToList();
        }

        public int Count => shapes.Count;
        public IShape this[int index] => shapes[index];
        public IShape this[string name] => shapes.FirstOrDefault(s => s.Name == name);
        public IEnumerator GetEnumerator() => shapes.GetEnumerator();
    }

    internal sealed class PictureShape : IShape
    {
        private const double PointsPerPixel = 0.75;
        private readonly Worksheet sheet;
        private readonly IXLPicture picture;

        public PictureShape(Worksheet sheet, IXLPicture picture)
        {
            this.sheet = sheet;
            this.picture = picture;
        }

        public string Name
        {
            get => picture.Name;
            set => picture.Name = value;
        }

        public IRange TopLeftCell => Cell(picture.TopLeftCell);

        /// <summary>The cell below and right of the picture's last cell (SpreadsheetGear's bottom-right cell of a shape).</summary>
        public IRange BottomRightCell => picture.BottomRightCell != null
            ? Cell(picture.BottomRightCell)
            : FindCellAt(Left + Width, Top + Height);

        public double Width
        {
            get => picture.Width * PointsPerPixel;
            set => picture.Width = (int)System.Math.Round(value / PointsPerPixel);
        }

        public double Height
        {
            get => picture.Height * PointsPerPixel;
            set => picture.Height = (int)System.Math.Round(value / PointsPerPixel);
        }

        public double Left
        {
            get => TopLeftCell.Left + picture.Left * PointsPerPixel;
            set { }
        }

        public double Top
        {
            get => TopLeftCell.Top + picture.Top * PointsPerPixel;
            set { }
        }

        public bool Locked { get; set; } = true;
        public IChart Chart => null;
        public bool HasChart => false;

        private IRange Cell(IXLCell cell) => sheet.Cells[cell.Address.RowNumber - 1, cell.Address.ColumnNumber - 1];

        private IRange FindCellAt(double x, double y)
        {
            int row = 0, column = 0;
            for (double top = 0; row < Worksheet.MaxRows - 1 && (top += sheet.Sheet.Row(row + 1).Height) <= y; row++) { }
            for (double left = 0; column < Worksheet.MaxColumns - 1 && (left += Range.ColumnPoints(sheet.Sheet.Column(column + 1).Width)) <= x; column++) { }
            return sheet.Cells[row, column];
        }
    }
}
