/*
 * Pairs a well's parsed position id with the worksheet cell where its label was found.
 */
namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal struct PositionHeaderCell
    {
        public int Value { get; }

        public CellLocation Location { get; }

        public PositionHeaderCell(int value, CellLocation location)
        {
            Value = value;
            Location = location;
        }
    }
}
