/*
 * Holds an immutable column and row offset. It converts implicitly to an (int column, int row)
 * tuple but needs an explicit cast from one, and Deconstruct allows var (c, r) = distance.
 */
namespace NormeRex.Layout.Sampling.Models
{
    public class Distance
    {
        readonly int _column;
        readonly int _row;

        public Distance(int column, int row)
        {
            _column = column;
            _row = row;
        }

        public int Column => _column;
        public int Row => _row;

        /// <summary>
        /// Converting new Distance(2, 3) gives (2, 3).
        /// </summary>
        public static implicit operator (int column, int row)(Distance subtract) =>
            (subtract.Column, subtract.Row);

        public static explicit operator Distance((int column, int row) subtract) =>
            new Distance(subtract.column, subtract.row);

        public void Deconstruct(out int column, out int row)
        {
            column = Column;
            row = Row;
        }
    }
}
