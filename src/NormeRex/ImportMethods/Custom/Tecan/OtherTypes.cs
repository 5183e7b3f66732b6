/*
 * Small value types: one names a worksheet cell by row and column, the other pairs the cell
 * holding a point's X value with the cell holding its Y value.
 */
namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal struct CellLocation
    {
        public int Row { get; }

        public int Column { get; }

        public CellLocation(int row, int column)
        {
            Row = row;
            Column = column;
        }
    }

    internal struct DataCell
    {
        public CellLocation XDataLocation { get; }

        public CellLocation YDataLocation { get; }


        public DataCell(CellLocation xDataLocation, CellLocation yDataLocation)
        {
            XDataLocation = xDataLocation;
            YDataLocation = yDataLocation;
        }
    }
}
