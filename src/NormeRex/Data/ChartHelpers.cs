/*
 * Builds and parses the names used for chart files and chart series. A chart name can carry an
 * optional transform index and container index as "_n" suffixes before ".analysiscontrol.xml".
 * GetParametersFromChartFileName gets them back by splitting on "." and "_", and
 * OrderChartFileByIndex sorts such files by the number after "Chart". Series names are built from
 * a name, an extra part, a series index and a "_matrix" suffix, and the ParseSeriesName overloads
 * read back the letters, index and matrix with one regex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

using System.Windows.Media;

namespace NormeRex.Data
{
	public static class ChartHelpers
	{
		#region Charts names

		public static string GenerateChartFileName(string prefix, string chartName)
		{
			return string.Join(".", prefix, chartName);
		}
		/// <summary>
		/// An index of -1 leaves its "_n" part out, so chartName "Chart3" with transform 2 and
		/// container 5 gives "Chart3_2_5.analysiscontrol.xml".
		/// </summary>
		public static string GenerateChartName(string chartName
			, int transformIndex = -1, int containerIndex = -1)
		{
			var chartString = chartName;

			var transformString = transformIndex == -1
				? ""
				: string.Format("_{0}", transformIndex);

			var containerString = containerIndex == -1
				? ""
				: string.Format("_{0}", containerIndex);

			return string.Concat(chartString, transformString, containerString, ".analysiscontrol.xml");
		}
		public static void GetParametersFromChartFileName(string filePath, out int transformIndex, out int containerIndex)
		{
			containerIndex = -1;
			transformIndex = -1;
			var fileName = Path.GetFileName(filePath).Replace(".analysiscontrol.xml", "");
			// Only the segment after the last '.' is split on '_', so
			// "P.Chart3_2_5.analysiscontrol.xml" yields ["Chart3","2","5"]; an underscore inside
			// the chart name adds a part and shifts which numbers are read.
			var parts = fileName.Split('.').Last().Split('_').ToList();
			var partCounts = parts.Count;
			// Three parts means both indexes are present; dropping the last part lets the two-part
			// check below read the transform, and non-numeric parts stay -1.
			if (partCounts == 3)
			{
				containerIndex = int.TryParse(parts[partCounts - 1], out var containerNum) ? containerNum : -1;
				parts.RemoveAt(partCounts - 1);
				partCounts--;
			}
			if (partCounts == 2)
			{
				transformIndex = int.TryParse(parts[partCounts - 1], out var transNum) ? transNum : -1;
			}
		}
		public static IEnumerable<string> OrderChartFileByIndex(IEnumerable<string> fileNames)
		{
			if (fileNames == null)
				return null;
			// OrderBy is stable, so files with an equal index, including all that parse to 0, keep
			// their input order; the result is materialized as a list.
			return fileNames.Select(x => new { Path = x, Index = GetFileIndexFromFileName(x) }).OrderBy(x => x.Index).Select(x => x.Path).ToList();			
		}
		static int GetFileIndexFromFileName(string fileName)
		{
			var result = 0;
			// The leading '.' in the pattern matches any character;
			// "P.Chart12_1.analysiscontrol.xml" gives 12, and a missing or empty digit run after
			// "Chart" gives 0.
			if (!int.TryParse(Regex.Match(fileName, @".Chart(?<index>[\d]*)[_.]").Groups["index"].Value, out result))
				return 0;
			return result;
		}

		public static string GenerateSeriesName(string seriesName, int seriesIndex
			= -1, int matrixIndex = 1, string additionalPart = null)
		{
			var chartString = seriesName;
			var additionalString = additionalPart;
			string seriesIndexlString;
			if (seriesIndex == -1)
				seriesIndexlString = String.Empty;
			else
				seriesIndexlString = seriesIndex.ToString();

			// A matrix index of 1 or less adds nothing; ("Pos", 3, 2, "A") gives "PosA3_2", and a
			// null additionalPart adds nothing.
			var matrixIndexlString = matrixIndex > 1 ? string.Format("_{0}", matrixIndex) : String.Empty;
			return string.Concat(chartString, 
				additionalString, 
				seriesIndexlString, 
				matrixIndexlString);
		}
		public static string GenerateSeriesName(PointType seriesType, int seriesIndex
			= -1, int matrixIndex = 1, string additionalPart = null)
		{
			// The enum value is written by its name through string.Format, in the same layout as
			// the string overload.
			var chartString = "{0}{1}{2}{3}";
			var parameters = new object[] { seriesType, additionalPart
				, seriesIndex == -1 ? String.Empty : seriesIndex.ToString()
				, matrixIndex <= 1 ? String.Empty : string.Format("_{0}", matrixIndex) };
			return string.Format(chartString, parameters); ;
		}
		public static bool ParseSeriesName(string seriesName, out int uPositionIndex, out string positionType, out int uMatrixIndex)
		{
			// The match starts at the first character and every group may be empty. "Pos3_2" gives
			// "Pos", 3 and 2, and "Pos" gives index -1, matrix 1 and a false result. Without an
			// underscore all the digits go to Index, so "Pos32" gives 32 and matrix 1.
			var regex = new Regex(@"(?<PositionType>[a-zA-Z]*)(?<Index>[0-9]*)(_{0,1})(?<Matrix>[0-9]*)");
			var match = regex.Match(seriesName);
			positionType = match.Groups["PositionType"].Value;

			var success = int.TryParse(match.Groups["Index"].Value, out int val);
			if (!success)
			{
				val = -1;
			}
			uPositionIndex = val;

			if (!int.TryParse(match.Groups["Matrix"].Value, out int matrixVal))
			{
				matrixVal = 1;
			}
			uMatrixIndex = matrixVal;

			// True only when an index was parsed; the matrix silently falls back to 1.
			return success;
		}
		public static bool ParseSeriesName(string seriesName, out int positionIndex, out PointType seriesType, out int matrixIndex)
		{
			var regex = new Regex(@"(?<PositionType>[a-zA-Z]*)(?<Index>[0-9]*)(_{0,1})(?<Matrix>[0-9]*)");
			var match = regex.Match(seriesName);

			// The letters must name a PointType member, and both this and the index must parse for
			// a true result, though the out values are set either way.
			var success1 = Enum.TryParse(match.Groups["PositionType"].Value, out seriesType);

			var success2 = int.TryParse(match.Groups["Index"].Value, out int val);
			if (!success2)
			{
				val = -1;
			}
			positionIndex = val;

			if (!int.TryParse(match.Groups["Matrix"].Value, out int matrixVal))
			{
				matrixVal = 1;
			}
			matrixIndex = matrixVal;

			return success1 && success2;
		}
		#endregion

	}
}
