using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;
using NormeRex.AnalysisPlugins.PlateQC.Models;

namespace NormeRex.AnalysisPlugins.PlateQC
{
    public static class StatisticsHelper
    {
        public static double Mean(this IEnumerable<double> items)
        {
            if (items == null)
                throw new ArgumentNullException("items");
            List<double> itemList = items.ToList();
            // Materialized first so the sequence is enumerated only once, and an empty input is
            // reported under the argument name.
            if (!itemList.Any())
                throw new ArgumentException("Sequence contains no elements", "items");
            return itemList.Average();
        }

        /// <summary>
        /// Gets a particular row based on the number of items in the a row and the row index on the plate.
        /// </summary>
        /// <param name="statisticInfo">Statistic information about the plate.</param>
        /// <param name="uRowNum">Row number on plate (u-axis).</param>
        public static IEnumerable<double> GetRow(this StatisticInfo statisticInfo, int uRowNum, int zContainerNum = 0, int zMatrixNum = 0)
        {
            if (statisticInfo == null)
                throw new ArgumentNullException("statisticInfo");
            // Row positions are 1-based and counted across the whole plate, so row uRowNum starts
            // at (uRowNum - 1) * ItemsInRow + 1.
            List<double> allPositions = GetAllPositions(statisticInfo, zContainerNum, zMatrixNum);
            // Flagged positions are looked up with 1-based container and matrix numbers, while the
            // data lists use the 0-based indexes.
            List<int> flaggedPoints = statisticInfo.GetFlaggedPositions(zContainerNum + 1, zMatrixNum + 1);
            IEnumerable<double> rowItems = allPositions.
                Skip((statisticInfo.ItemsInRow) * (uRowNum - 1)).
                Take(statisticInfo.ItemsInRow);
            int posCounter = 1;
            foreach (double item in rowItems)
            {
                // Rebuilds the 1-based plate position of each value: with 12 items in a row, the
                // third value of row 2 is position 15.
                int itemPos = ((uRowNum - 1) * statisticInfo.ItemsInRow) + posCounter++;
                // Check if is FlaggedOut
                if (!flaggedPoints.Contains(itemPos))
                    yield return item;
            }
        }

        /// <summary>
        /// Gets a particular column based on the number of items in the a column and the column index on the plate.
        /// </summary>
        /// <param name="statisticInfo">Statistic information about the plate.</param>
        /// <param name="uColNum">Column number on plate (u-axis).</param>
        public static IEnumerable<double> GetColumn(this StatisticInfo statisticInfo, int uColNum, int zContainerNum = 0, int zMatrixNum = 0)
        {
            if (statisticInfo == null)
                throw new ArgumentNullException("statisticInfo");
            List<double> retVal = new List<double>();
            int itemsInCol = statisticInfo.ItemsInCol;
            List<double> allPositions = statisticInfo.GetAllPositions(zContainerNum, zMatrixNum);
            List<int> flaggedPoints = statisticInfo.GetFlaggedPositions(zContainerNum + 1, zMatrixNum + 1);
            for (int posCounter = 0; posCounter < itemsInCol; posCounter++)
            {
                // Columns step by ItemsInRow through the row-major list: with 12 items in a row,
                // column 3 gives positions 3, 15, 27 and so on.
                int itemPos = (statisticInfo.ItemsInRow * posCounter) + uColNum;
                // Check if is FlaggedOut
                if (!flaggedPoints.Contains(itemPos))
                    retVal.Add(allPositions[itemPos - 1]);
            }
            return retVal;
        }

        /// <summary>
        /// Gets a difference between a postion value and the mean of the row/col
        /// </summary>
        /// <param name="positionValue">Value of position</param>
        /// <param name="mean">Mean of row or col</param>
        /// <returns></returns>
        public static double GetDifference(double positionValue, double mean)
        {
            // Gives the percent gap as |100 * (mean / value - 1)|: a value of 80 with a mean of
            // 100 gives 25. A value of zero yields infinity, or NaN when the mean is also zero.
            return Math.Abs(100 * ((mean / positionValue) - 1));
        }

        /// <summary>
        /// Results are evaluated lazily, so NaN values are only dropped once the sequence is
        /// enumerated.
        /// </summary>
        public static IEnumerable<double> RemoveNaN(this IEnumerable<double> items)
        {
            return items.Where(item => !double.IsNaN(item));
        }

        public static List<double> GetAllPositions(this StatisticInfo statisticInfo, int zContainerNum = 0, int zMatrixNum = 0)
        {
            if (statisticInfo == null)
                throw new ArgumentNullException("statisticInfo");
            List<double> retVal = new List<double>();
            if (zContainerNum >= statisticInfo.Containers.Count)
                throw new ArgumentException("Index out of range", "zContainerNum");
            if (zMatrixNum >= statisticInfo.Containers[zContainerNum].Count)
                throw new ArgumentException("Index out of range", "zMatrixNum");
            IMatrix<double> data = statisticInfo.Containers[zContainerNum][zMatrixNum];
            // Only a Matrix1D provides the positions
            Matrix1D<double> statPositions = data as Matrix1D<double>;
            // Any matrix type other than Matrix1D gives an empty list rather than an error.
            if (statPositions != null)
            {
                // Takes the first element of each position as its value.
                IEnumerable<double> allPositions = from p in statPositions select p[0].Value;
                retVal.AddRange(allPositions);
            }
            return retVal;
        }

        public static IEnumerable<double> GetUsedPositions(this StatisticInfo statisticInfo, int zContainerNum = 0, int zMatrixNum = 0)
        {
            if (statisticInfo == null)
                throw new ArgumentNullException("statisticInfo");
            List<double> allPositions = statisticInfo.GetAllPositions(zContainerNum, zMatrixNum);
            List<int> flaggedPositions;
            // Check if is FlaggedOut
            flaggedPositions = statisticInfo.GetFlaggedPositions(zContainerNum + 1, zMatrixNum + 1);
            // The Where index is 0-based, while flagged positions are 1-based, hence index + 1.
            return allPositions.Where((a, index) => !flaggedPositions.Contains(index + 1));
        }
    }
}
