using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NormeRex.Data.Helpers
{
    public static class ChartHelpers
    {
        /// <summary>
        /// Generate chart filename based on guid
        /// </summary>
        /// <param name="guid">current assay guid</param>
        /// <param name="chartName">chart name</param>
        /// <param name="transformIndex">transformIndex; -1 by default which means that transformation wasn't used</param>
        /// <param name="containerIndex">containerIndex; -1 by default which means that iterator wasn't used</param>
        /// <returns>new filename</returns>
        public static string GenerateChartFileName(string guid, string chartName, int transformIndex = -1, int containerIndex = -1)
        {
            // Example: guid "g", chart "Chart2", transform 1, container -1 gives
            // "g.Chart2_1.analysiscontrol.xml".
            return string.Format("{0}.{1}{2}{3}.analysiscontrol.xml", guid, chartName,
                transformIndex == -1 ? "" : string.Format("_{0}", transformIndex),
                containerIndex == -1 ? "" : string.Format("_{0}", containerIndex));
        }

        /// <summary>
        /// Parse chart indexes from the filename
        /// </summary>
        /// <param name="fileName">chart filename</param>
        /// <param name="tramsformIndex">transformIndex; -1 by default which means that transformation wasn't used</param>
        /// <param name="containerIndex">containerIndex; -1 by default which means that iterator wasn't used</param>
        public static void GetParametersFromChartFileName(string fileName, out int tramsformIndex, out int containerIndex)
        {
            containerIndex = -1;
            tramsformIndex = -1;
            string[] splittedByName = fileName.Split(new[] { '.' });
            int index;
            // Assumes the name has the form "guid.chart....", as built by GenerateChartFileName; a
            // name with no '.' throws here.
            string name = splittedByName[1];
            string[] splittedByIndexes = name.Split(new[] { '_' });
            List<string> splittedList = splittedByIndexes.ToList();
            int count = splittedList.Count;
            // Three parts after the guid mean name_transform_container; the last part is taken as
            // the container and removed so the next check reads the transform.
            if (count == 3)
            {

                containerIndex = int.TryParse(splittedList[count - 1], out index) ? index : -1;
                splittedList.RemoveAt(count - 1);
                count--;
            }

            // Two parts mean name_transform, so a single index is always read as the transform,
            // never as the container.
            if (count == 2)
            {
                tramsformIndex = int.TryParse(splittedList[count - 1], out index) ? index : -1;
            }
        }

        public static IEnumerable<string> OrderChartFileByIndex(IEnumerable<string> fileNames)
        {
            return fileNames?.Select(item => new { Path = item, Index = GetChartIndexFromPath(item) })
                .OrderBy(item => item.Index).Select(item => item.Path).ToList();
        }

        /// <summary>
        /// Return chart number from assay path
        /// </summary>
        /// <param name="path">assay path</param>
        private static int GetChartIndexFromPath(string path)
        {
            int index;
            // The leading '.' matches any character, so the digits after "Chart" are taken up to
            // the first '_' or '.'; with no match or no digits the index is 0, so such files sort
            // first.
            return !int.TryParse(Regex.Match(path, @".Chart(?<index>[\d]*)[_.]").Groups["index"].Value, out index) ? 0 : index;
        }


        /// <summary>
        /// Generate the position name
        /// </summary>
        /// <param name="seriesName">the prefix of the position that will be generated.</param>
        /// <param name="seriesIndex">the number of the position which will be generated</param>
        /// <param name="matrixIndex">the number of the matrix which will be generated</param>
        public static string GenerateSeriesName(string seriesName, int seriesIndex = -1, int matrixIndex = 1, string additionalPart = null)
        {
            // Matrix 1 or below is omitted, so "A" with index 5 and matrix 2 gives "A5_2", with
            // matrix 1 gives "A5".
            return string.Format("{0}{1}{2}{3}", seriesName, additionalPart, seriesIndex == -1 ? string.Empty : seriesIndex.ToString(), matrixIndex <= 1 ? string.Empty : string.Format("_{0}", matrixIndex));
        }

        public static string GenerateSeriesName(PointType seriesType, int seriesIndex = -1, int matrixIndex = 1, string additionalPart = null)
        {
            return string.Format("{0}{1}{2}{3}", seriesType, additionalPart, seriesIndex == -1 ? string.Empty : seriesIndex.ToString(), matrixIndex <= 1 ? string.Empty : string.Format("_{0}", matrixIndex));
        }

        /// <summary>
        /// Parse the position name
        /// </summary>
        /// <param name="seriesName">name of the position</param>
        /// <param name="positionIndex">position index (Well number)</param>
        /// <param name="positionType">position type name (A1, Z26, etc.)</param>
        /// <param name="matrixIndex">matrix number</param>
        /// <returns>Successfully or not</returns>
        public static bool ParseSeriesName(string seriesName, out int positionIndex, out string positionType, out int matrixIndex)
        {
            // Every group may match empty, so the match always succeeds; the type is the leading
            // letters, e.g. "Sample12_3" gives type "Sample", index 12, matrix 3.
            Regex r = new Regex("(?<PositionType>[a-zA-Z]*)(?<Index>[0-9]*)(_{0,1})(?<Matrix>[0-9]*)");
            Match m = r.Match(seriesName);
            positionType = m.Groups["PositionType"].Value;
            int tmpIndex;
            bool parsed = int.TryParse(m.Groups["Index"].Value, out tmpIndex);
            positionIndex = parsed ? tmpIndex : -1;
            // An empty or non-numeric matrix part means matrix 1, the value GenerateSeriesName
            // omits.
            if (!int.TryParse(m.Groups["Matrix"].Value, out tmpIndex))
                tmpIndex = 1;
            matrixIndex = tmpIndex;
            // Success depends only on the well index; a name with no digits returns false with
            // index -1.
            return parsed;
        }

        public static bool ParseSeriesName(string seriesName, out int positionIndex, out PointType seriesType, out int matrixIndex)
        {

            Regex r = new Regex("(?<PositionType>[a-zA-Z]*)(?<Index>[0-9]*)(_{0,1})(?<Matrix>[0-9]*)");
            Match m = r.Match(seriesName);
            // Returns true only when both the type name and the well index parse.
            bool parsedType = PointType.TryParse(m.Groups["PositionType"].Value, out seriesType);
            int tmpIndex;
            bool parsedIndex = int.TryParse(m.Groups["Index"].Value, out tmpIndex);
            positionIndex = parsedIndex ? tmpIndex : -1;
            if (!int.TryParse(m.Groups["Matrix"].Value, out tmpIndex))
                tmpIndex = 1;
            matrixIndex = tmpIndex;
            return parsedIndex && parsedType;
        }
    }
}
