/*
 * Turns assay result tables into FitPoint sequences for curve fitting. It builds one point per
 * valued replicate with position labels, one point per dilution step, or one point per matrix
 * column of a dilution group, and it can average points that share an x value. Multi-plate result
 * arrays are read plate-major. GetMultipleGroupIndexes maps each group to its index on every
 * plate, and GetResults and GetAverageReplicatePositionIds both rely on that mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using AssayRun;
using NormeRex.PlugIns.Interfaces;
using QuavaRia;
using IAnalysisPlugIn = NormeRex.PlugIns.Interfaces.IAnalysisPlugIn;
using AssayPlugIns.Utility.LinqExtensions;

namespace AssayPlugIns.Analysis {
	public abstract partial class AnalysisPlugInBase : AnalysisAdvice, IAnalysisPlugIn {

		/// <summary>
		/// Sample type id passed to the replicate-count and sample-name lookups for the dilution
		/// group in the matrix conversion.
		/// </summary>
		private const int FoldSampleTypeId = 5;

		/// <summary>
		/// The three arrays are read in parallel by index, and the loop runs for xValues.Length
		/// items, so yValues and groupLabels must be at least that long. A group with no replicates
		/// and no endpoint yields nothing.
		/// </summary>
		protected IEnumerable<FitPoint> ConvertTableToSingleGroupPoints(double[] xValues, ResultEndpointGroup[] yValues, string[] groupLabels, int layoutWidth, bool includeContainerNameInLabel = true)
		{
			for (var i = 0; i < xValues.Length; ++i)
			{
				var group = yValues[i];
				var x = xValues[i];
				var groupLabel = groupLabels[i];

				if (group.HasReplicates)
				{
					var numberOfReplicates = group.Replicates.Count(rep=>rep.HasValue);
					// replicateNumber counts only valued replicates, while replicateIndex counts
					// every replicate so it stays aligned with Positions. With replicates [5,
					// empty, 7], the labels read "1 of 2" and "2 of 2" and use positions 0 and 2.
					var replicateNumber = 1;
					var replicateIndex = 0;
					foreach (var replicate in group.Replicates)
					{
						if(replicate.HasValue)
						{
							string posStr = null;
							string posPrefix = "";
							if(group.Positions != null)
							{
								var position = group.Positions[replicateIndex];
								posPrefix = string.Format("{0} ", LayoutDetails.GetPositionId(position, layoutWidth));
								if(includeContainerNameInLabel)
								{
									// The prefix already ends in a space, so the label becomes
									// "groupLabel (container, <id> replicate 1 of 2)".
									posPrefix = string.Format("{0}, {1}", GetContainerReferenceForUserRaw(group.Container), posPrefix);
								}
								posStr = position.ToString();
							}
							var fitLabel = string.Format("{0} ({3}replicate {1} of {2})", groupLabel, replicateNumber++, numberOfReplicates, posPrefix);
							yield return new FitPoint(x, replicate.Value, fitLabel, posStr);
						}
						++replicateIndex;
					}
				}
				else if (group.Endpoint.HasValue)
				{
					// Without replicates there is no position, so an empty string is passed.
					yield return new FitPoint(xValues[i], group.Endpoint.Value, groupLabel, "");
				}
			}
		}

		/// <summary>
		/// Consecutive equal x values share one label and position. labelIndex advances only when x
		/// differs from the previous x, so x = [10, 10, 5] uses labels 0, 0, 1. The Zip is lazy,
		/// and labelIndex and lastX are captured, so they update as the sequence is enumerated.
		/// </summary>
		protected IEnumerable<FitPoint> ConvertTableToDilutionValues(double[] xTable, ResultEndpoint[] yTable, string[] endpointLabels, int[] positions)
		{
			var labelIndex = -1;
			var lastX = 0.0;
			return xTable.Zip(yTable, (x, r) => 
				{
					if(x != lastX)
					{
						++labelIndex;
						lastX = x;
					}
					var endpointLabel = endpointLabels[labelIndex];
					var endpointPosition = positions[labelIndex].ToString();
					return new FitPoint(x, r.HasValue ? r.Value : double.NaN, endpointLabel, endpointPosition);
				});

		}

		protected IEnumerable<FitPoint> ConvertTableToMatrixDilutionValues(Matrix matrix, int type, int groupNum, int transNumForDilutionValues, int plateNum)
		{
			var dilutionValues = GetTableDataAsDouble(transNumForDilutionValues);
			var dilutionValuesLength = dilutionValues.Length;

			var numReplicates = GetNumReplicatesOfGroup(FoldSampleTypeId, groupNum, plateNum);
			// Each dilution value needs the same number of replicates, so the replicate count must
			// divide evenly by the number of dilution values.
			if(numReplicates%dilutionValuesLength != 0)
			{
				throw new InvalidProgramException(string.Format("The dilution group {0} does not have an equal number of fold replciates for each fold.", GetSampleName(FoldSampleTypeId, groupNum, plateNum)));
			}
			var replicateColumns = 0;

			var positions = GetPositionsOfGroup(type, groupNum, plateNum);
			// Column is the position modulo the matrix width, so points are grouped by plate
			// column.
			var cols = positions.Select(x=>new { Column=x%matrix.NumColumns, Position=x }).ToArray();
			var colMin = cols.Select(x=>x.Column).Min();
			var colMax = cols.Select(x=>x.Column).Max();

			//replicateColumns will tel use which x value we are on. x values change from left to right 
		    //each next rep column is slightly less dilute than the last but the x values didpn't change.
			//The number of x values is the same as the number of columns/rep.
			//it just so happens that those are the numbers we want to display on the x axis.
		    //example: x values are 250, 120, 60, 30, 15, 7.5, 3.75
		    for (var i = colMin; i <= colMax; ++i)
		    {
			    var replicatesInThisColumn = cols.Where(rep=>rep.Column==i).ToArray();
		        // Only occupied columns take the next dilution value. With positions in columns 2,
		        // 3 and 5, these columns get values [0], [1] and [2], and column 4 is skipped.
		        if(replicatesInThisColumn.Any())
		        {
				    var r = dilutionValues[replicateColumns];
				    foreach (var c in replicatesInThisColumn)
				    {
					    var replicatePosition = c;
					    var endpoint = matrix.GetEndpointFromPosition(replicatePosition.Position);
					    if(endpoint.HasValue)
					    {
						    var y = endpoint.Value;
						    // The label reads "<sample> 1:r (r, y)". The dilution value is both
						    // the ratio and the x coordinate.
						    var label = string.Format("{0} 1:{1} ({1}, {2})", GetSampleName(FoldSampleTypeId, groupNum, plateNum), r, y);
						    yield return new FitPoint(r, y, label, replicatePosition.Position.ToString());
					    }
				    }
				   
				    ++replicateColumns;
		        }      
		    }
		}

	    /// <summary>
	    /// The points are ordered and grouped by X. Each group is paired with Item1 of the
	    /// ToAverageTable entry at the same position, so both groupings must come out in the same
	    /// order. Y is the group mean, and the ids become CSV text unless the first id is empty.
	    /// </summary>
	    protected IEnumerable<FitPoint> GetAverageFitToSinglePlatePoints(IEnumerable<FitPoint> pointsWithReplicates)
		{
		    var dataPointsReps = pointsWithReplicates.OrderBy(x => x.X);
	        return dataPointsReps.GroupBy(x => x.X)
                .Zip(dataPointsReps.GroupBy(x => x.X).ToAverageTable().Select(a => a.Item1), (g, ids) => new { g, ids })
				.Select(a=> new FitPoint(a.g.Key, a.g.Average(point=>point.Y),  ExtractGroupNameWithXValue(dataPointsReps, a.g.Key) + " (Average)", string.IsNullOrEmpty(a.ids.First()) ? "" : ToCsv(a.ids, false)));
		}

		public static string ExtractGroupNameWithXValue(IEnumerable<FitPoint> dataPointsReps, double x)
		{
			var firstPoint = dataPointsReps.Where(point => point.X == x).FirstOrDefault();
			string groupName = "";
			if(firstPoint != null)
			{
				// The group name is the Tooltip text before its first '('. If there is none, the
				// name falls back to "Standard".
				var ps = firstPoint.Tooltip.Split('(');
				if(ps.Length > 1)
				{
					groupName = ps[0].Trim();
				}
			}

			if(string.IsNullOrEmpty(groupName))
			{
				groupName = "Standard";
			}
			// The regex takes the shortest text that starts after a non-letter and runs up to the
			// first '('. It is appended through the Match's string form.
			var extraGroupInfo = Regex.Match(firstPoint.Label, @"(?<=[^a-zA-Z])(.*?)(?=\()");
			return string.Format("{0} {1}", groupName, extraGroupInfo);
		}

        /// <summary>
        /// Each yielded sequence holds one group's position ids gathered across every plate.
        /// </summary>
        protected IEnumerable<IEnumerable<string>> GetAverageReplicatePositionIds(ResultEndpointGroup[] yDataForAverage, int layoutWidth, int numPlates)
		{
			foreach(var indexes in GetMultipleGroupIndexes(yDataForAverage))
			{
				var ids = Enumerable.Empty<string>();
				foreach (var index in indexes)
				{
					ids = ids.Concat(GetReplicatesPositionsWithLayout(yDataForAverage[index], layoutWidth, numPlates));
				}
				yield return ids;
			}
		}

	    protected IEnumerable<string> GetReplicatesPositionsWithLayout(ResultEndpointGroup result, int layoutWidth, int numPlates)
	    {
            var postions = result.Positions;
            for (var i = 0; i < postions.Length; ++i)
            {
                var position = postions[i];
	            var positionId = LayoutDetails.GetPositionId(position, layoutWidth);
	            if(numPlates == 1)
	            {
					yield return positionId;
	            }
	            else
	            {
					// With several plates, Container+1 gives a 1-based layout number.
					yield return string.Format("{0} [Layout {1}]", positionId, result.Container+1);
	            }
            }   
		}

		public static IEnumerable<ResultEndpointGroup> GetResults(IEnumerable<ResultEndpointGroup> multiplePlateGroupResults, int row)
		{
			// This returns the given row's group result from each plate. ElementAt re-enumerates
			// the input for each index.
			foreach (var i in GetMultipleGroupIndexes(multiplePlateGroupResults).ElementAt(row))
			{
				yield return multiplePlateGroupResults.ElementAt(i);
			}
		}

		protected static IEnumerable<List<int>> GetMultipleGroupIndexes(IEnumerable<ResultEndpointGroup> multiplePlateGroupResults)
		{
			int numPlates, numGroups;
			GetNumPlatesNumGroups(multiplePlateGroupResults, out numPlates, out numGroups);
			
			for(var i = 0; i < numGroups; ++i)
			{
				var indexes = new List<int>();
				for (var j = 0; j < numPlates; ++j)
				{
					// Results are stored plate by plate. With 3 groups and 2 plates, group 1 maps
					// to indexes [1, 4].
					var index = j*numGroups + i;
					indexes.Add(index);
				}

				yield return indexes;
			}
		}

	}
}
