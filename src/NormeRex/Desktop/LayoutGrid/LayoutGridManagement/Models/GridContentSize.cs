/*
 * Records the amount of content the grid lays out. It holds a count of matrices with the width and
 * height of each matrix, and a count of positions with the width and height of each position. The
 * values are fixed at construction and are neither validated nor checked against each other here.
 */
namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models
{
    public class GridContentSize
    {
        private readonly int matricesCount;

        private readonly int matrixHeight;

        private readonly int matrixWidth;

        private readonly int positionsCount;

        private readonly int positionHeight;

        private readonly int positionWidth;

        /// <summary>
        /// Both groups take their arguments in the order count, width, height. The body assigns the
        /// fields in a different order, so match arguments by position rather than by the
        /// assignment order.
        /// </summary>
        public GridContentSize(int matricesCount, int matrixWidth, int matrixHeight, int positionsCount, int positionWidth, 
                               int positionHeight)
        {
            this.matricesCount = matricesCount;
            this.positionWidth = positionWidth;
            this.positionHeight = positionHeight;
            this.positionsCount = positionsCount;
            this.matrixWidth = matrixWidth;
            this.matrixHeight = matrixHeight;
        }

        public int MatricesCount
        {
            get
            {
                return this.matricesCount;
            }
        }

        public int MatrixHeight
        {
            get
            {
                return this.matrixHeight;
            }
        }

        public int MatrixWidth
        {
            get
            {
                return this.matrixWidth;
            }
        }

        public int PositionsCount
        {
            get
            {
                return this.positionsCount;
            }
        }

        public int PositionHeight
        {
            get
            {
                return this.positionHeight;
            }
        }

        public int PositionWidth
        {
            get
            {
                return this.positionWidth;
            }
        }
    }
}
