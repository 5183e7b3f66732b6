using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace NormeRex.ExpressionCompiler
{
    /// <summary>
    /// Combines a list of cells into one expression tree by operator precedence. Merge starts from
    /// the first cell, and MergeFunction walks the rest through the shared CurrentCellIndex. When
    /// the next cell's operator ranks higher, MergeFunction recurses so that cell absorbs its right
    /// neighbour first. Each merge stores the combined expression in the left cell, which then
    /// takes over the right cell's operator. For cells 2'+', 3'*', 4')', the 3 and 4 merge first
    /// into 3*4 with ')', and 2+(3*4) follows.
    /// </summary>
    public class CellsMerger
    {
        /// <summary>
        /// The recursive calls share this index, so each cell is consumed exactly once; Merge
        /// resets it, so one instance can be reused for another list.
        /// </summary>
        int currentCellIndex;

        public CellsMerger()
        { }

        #region PublicFunctions

        public Expression Merge(IReadOnlyList<Cell> cellsToMerge)
        {
            this.CurrentCellIndex = 0;
            // At least one cell is needed, because indexing an empty list throws.
            return MergeFunction(cellsToMerge[0], cellsToMerge.Skip(1).ToArray());
        }

        private Expression MergeFunction(Cell firstCell, IReadOnlyList<Cell> cellsToMerge, bool includeNextCellAction = false)
        {
            while (CurrentCellIndex < cellsToMerge.Count)
            {
                Cell nextCell = cellsToMerge[CurrentCellIndex++];

                // This is a loop because, after each merge, nextCell carries the operator that
                // followed it, and that operator may still outrank firstCell's.
                while (!ActionIsAtLeastAsImportantAs(firstCell, nextCell))
                {
                    // The returned value is not used, because the merged result is left in
                    // nextCell.Value.
                    Expression NULL = MergeFunction(nextCell, cellsToMerge, true);
                }

                ExecuteMerge(firstCell, nextCell);

                // A recursive call stops after one merge so that its caller can compare precedence
                // again.
                if (includeNextCellAction)
                    return firstCell.Value;
            }

            return firstCell.Value;
        }

        #endregion

        #region HelperFunction

        private void ExecuteMerge(Cell cell, Cell nextCell)
        {
            switch (cell.Action)
            {
                case '^':
                    cell.Value = Expression.Power(cell.Value, nextCell.Value);
                    break;
                case '*':
                    cell.Value = Expression.Multiply(cell.Value, nextCell.Value);
                    break;
                case '/':
                    cell.Value = Expression.Divide(cell.Value, nextCell.Value);
                    break;
                case '+':
                    cell.Value = Expression.Add(cell.Value, nextCell.Value);
                    break;
                case '-':
                    cell.Value = Expression.Subtract(cell.Value, nextCell.Value);
                    break;
            }

            // Taking the right cell's operator links the merged cell to the cell after it.
            cell.Action = nextCell.Action;
        }

        private bool ActionIsAtLeastAsImportantAs(Cell cell, Cell nextCell)
        {
            // Equal ranks merge left to right: 8-3-2 becomes (8-3)-2, and 2^3^2 becomes (2^3)^2.
            return Rank(cell.Action) >= Rank(nextCell.Action);
        }

        private int Rank(char action)
        {
            switch (action)
            {
                case '^':
                    return 4;
                case '*':
                case '/':
                    return 3;
                case '+':
                case '-':
                    return 2;
                default:
                    // Any other character ranks 0, so a terminator such as ')' ranks below every
                    // operator and forces the pending merges.
                    return 0;
            }
        }

        #endregion

        #region Properties

        int CurrentCellIndex
        {
            get { return this.currentCellIndex; }
            set { this.currentCellIndex = value; }
        }

        #endregion
    }
}
