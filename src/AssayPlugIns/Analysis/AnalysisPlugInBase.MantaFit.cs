using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AssayRun;
using AssayPlugIns.Utility;
using AssayPlugIns.Utility.LinqExtensions;

namespace AssayPlugIns.Analysis
{
    // The members of the analysis plug-in base that the fit plug-in base (MantaFitPlugInBase), its fit data table
    // (ReportElements/FitDataTable.cs) and the plug-ins built on it call.
    public abstract partial class AnalysisPlugInBase
    {
        /// <summary>
        /// The sample type of the calibrators (the standards) a fit is made to.
        /// </summary>
        public const int SampleTypeIdCalibrator = STANDARD;

        /// <summary>
        /// The heading of the standard error column of the fit data table.
        /// </summary>
        public const string TextStandardError = "Std Err";

        /// <summary>
        /// The x values of the groups of a type on the plate, from the run's table of the transform given (cut a
        /// plate at a time as the table lists them), with the groups' results in the input matrix and their names.
        /// </summary>
        protected void GetXYValuesForType(Matrix inputMatrix, int type, int transNumXValues, out double[] xValuesAll,
            out ResultEndpointGroup[] yValuesAll, out string[] groupLabels, int plateNum)
        {
            var tableForPlates = SplitStringTableByTypeAndContainer(type, GetTableDataForTransNum(transNumXValues)).ToArray();
            xValuesAll = tableForPlates[plateNum].Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            GetXYValuesForType(inputMatrix, type, xValuesAll, plateNum, out yValuesAll, out groupLabels);
        }

        /// <summary>
        /// The results (in the input matrix) and names of the groups of a type on the plate, one a x value given.
        /// </summary>
        protected void GetXYValuesForType(Matrix inputMatrix, int type, double[] xValuesAll, int plateNum,
            out ResultEndpointGroup[] yValuesAll, out string[] groupLabels)
        {
            int numGroups = GetNumGroupsOfType(type, plateNum);
            if (xValuesAll.Length != numGroups)
                throw new ArgumentException(string.Format("There are {0} values for the {1} groups of {2}.", xValuesAll.Length, numGroups, GetSampleTypeName(type)));
            var groupNums = Enumerable.Range(1, numGroups);
            yValuesAll = groupNums.Select(groupNum => GetResultForGroup(inputMatrix, type, groupNum, plateNum)).ToArray();
            groupLabels = groupNums.Select(groupNum => GetSampleName(type, groupNum, plateNum)).ToArray();
        }

        /// <summary>
        /// The points a fit is made to: a point a replicate (or a group's value) that has a value; labelled with the
        /// container too when the points go to the analysis control.
        /// </summary>
        protected IEnumerable<FitPoint> BuildIncludedReplicatesPointsList(double[] xValuesAll, ResultEndpointGroup[] yValuesAll,
            string[] groupLabels, int layoutWidth, bool buildPointsOnCurveSeries)
        {
            return ConvertTableToSingleGroupPoints(xValuesAll, yValuesAll, groupLabels, layoutWidth, buildPointsOnCurveSeries)
                .Where(IsIncludedInFit);
        }

        /// <summary>
        /// The points of a group whose replicates are read at the x values given, a replicate an x value in order
        /// (a dose series along the group's wells); when asked, only the replicates with a value.
        /// </summary>
        protected IEnumerable<FitPoint> BuildPointsListFromGroup(Matrix matrix, int type, int groupNum, double[] xValues, int plateNum, bool onlyWithValue)
        {
            var group = GetResultForGroup(matrix, type, groupNum, plateNum);
            string name = GetSampleName(type, groupNum, plateNum);
            for (int i = 0; i < group.Replicates.Count && i < xValues.Length; i++)
            {
                var replicate = group.Replicates[i];
                if (onlyWithValue && !replicate.HasValue)
                    continue;
                string id = group.Positions == null ? "" : group.Positions[i].ToString();
                yield return new FitPoint(xValues[i], replicate.Value, string.Format("{0} ({1}, {2})", name, xValues[i], replicate.ReportedResult), id);
            }
        }

        /// <summary>
        /// The run's uploaded file (its raw data's contents), which a plug-in reading its own file format reads.
        /// </summary>
        protected string AssayRunDetailsUploadedFilePath
        {
            get
            {
                if (assayRunDetailsUploadedFilePath == null)
                    assayRunDetailsUploadedFilePath = AssayRunDetails.Assay.UserData.RawData.Contents.UploadedFilePath;
                return assayRunDetailsUploadedFilePath;
            }
        }

        /// <summary>
        /// A result a well of each sample group, worked out from the well's position (zero-based); the group's value
        /// the mean of its wells' results that have a value.
        /// </summary>
        protected void PopulateMatrixByGroupByWell(Matrix matrix, Func<int, ResultEndpoint> process, int plateNum)
        {
            matrix.Clear();
            foreach (var sampleGroup in GetSampleGroups(plateNum))
            {
                var positions = GetAllPositionIdsForGroup(sampleGroup.Item1, sampleGroup.Item2, plateNum);
                var replicates = positions.Select(process).ToList();
                var values = replicates.Where(x => x.HasValue).Select(x => x.Value).ToArray();
                var endpoint = values.Length == 0 ? ResultEndpoint.CreateNA() : new ResultEndpoint(values.Average(), matrix.NumberFormattingOptions);
                matrix.Add(new ResultEndpointGroup(endpoint, replicates, positions, plateNum));
            }
        }

        /// <summary>
        /// A point with a number on both axes can be fitted and drawn.
        /// </summary>
        protected static bool IsIncludedInFit(FitPoint point)
        {
            return !double.IsNaN(point.X) && !double.IsNaN(point.Y) && !double.IsInfinity(point.X) && !double.IsInfinity(point.Y);
        }

        /// <summary>
        /// The sample standard error of each group's replicates (NA for a group of fewer than two).
        /// </summary>
        protected List<ResultEndpoint> CalculateSampleStandardError(List<ResultEndpointGroup> groups, NumberFormattingOptions numberFormattingOptions)
        {
            return groups.Select(group => CalculateOperationOnReplicates(group, values => values.Count() > 1,
                values => values.SampleStandardError(), numberFormattingOptions)).ToList();
        }

        /// <summary>
        /// Across plates, the groups are held plate after plate: the standard error of each group's values pooled
        /// over the plates (NA for fewer than two).
        /// </summary>
        protected List<ResultEndpoint> CalculateSampleStandardErrorAcrossPlates(List<ResultEndpointGroup> groups, NumberFormattingOptions numberFormattingOptions)
        {
            int numPlates, numGroups;
            GetNumPlatesNumGroups(groups, out numPlates, out numGroups);
            var result = new List<ResultEndpoint>();
            for (int row = 0; row < numGroups; row++)
            {
                var values = GetResults(GetResults(groups, row)).ToArray();
                result.Add(values.Length > 1 ? new ResultEndpoint(values.SampleStandardError(), numberFormattingOptions) : ResultEndpoint.CreateNA());
            }
            return result;
        }

        /// <summary>
        /// The name of a group as the user knows it: for the sample type given, on the first plate, the run's sample
        /// id; else the group's name (Standard1, ...).
        /// </summary>
        protected string GetSampleId(int type, int groupNum, int plateNum, int sampleIdType)
        {
            if (type == sampleIdType && plateNum == 0)
            {
                int index = GetIndexOfGroup(type, groupNum, plateNum);
                if (index != -1)
                    return GetSampleIds().ElementAt(index);
            }
            return GetSampleName(type, groupNum, plateNum);
        }

        protected static string ToCsv(IEnumerable<int> values, bool withSpace)
        {
            return values == null ? "" : ToCsv(values.Select(x => x.ToString()), withSpace);
        }

        /// <summary>
        /// Each replicate worked out by the operation; the group's value the one worked out from the group by the
        /// operation given, else (null) the mean of the replicates' results. A group without replicates has its value
        /// worked out as a replicate.
        /// </summary>
        protected static ResultEndpointGroup CalculateGroupFromReplicates(ResultEndpointGroup group,
            Func<ResultEndpointGroup, ResultEndpoint> processEndpoint, Func<ResultEndpoint, ResultEndpoint> processReplicate,
            NumberFormattingOptions numberFormattingOptions)
        {
            if (!group.HasReplicates)
                return new ResultEndpointGroup(processEndpoint != null ? processEndpoint(group) : processReplicate(group.Endpoint),
                    new List<ResultEndpoint>(), group.Positions, group.Container);
            var replicates = group.Replicates.Select(processReplicate).ToList();
            ResultEndpoint endpoint;
            if (processEndpoint != null)
            {
                endpoint = processEndpoint(group);
            }
            else
            {
                var values = replicates.Where(x => x.HasValue).Select(x => x.Value).ToArray();
                endpoint = values.Length == 0 ? ResultEndpoint.CreateNA() : new ResultEndpoint(values.Average(), numberFormattingOptions);
            }
            return new ResultEndpointGroup(endpoint, replicates, group.Positions, group.Container);
        }

        /// <summary>
        /// The group's value (the average of its replicates) worked out by the operation, with no replicates; a group
        /// with no value (flagged, NA) stays as it is.
        /// </summary>
        protected static ResultEndpointGroup PerformOperationOnAverage(ResultEndpointGroup group, Func<double, Tuple<double, string>> operation,
            NumberFormattingOptions numberFormattingOptions)
        {
            if (!group.HasEndpoint)
                return group;
            return new ResultEndpointGroup(CreateResultEndpoint(operation(group.Endpoint.Value), numberFormattingOptions),
                new List<ResultEndpoint>(), group.Positions, group.Container);
        }

        /// <summary>
        /// The groups of a type on the plate in the report's matrix (column) given.
        /// </summary>
        protected IEnumerable<ResultEndpointGroup> GetResultEndpointGroupsForTypeInMatrix(ReportResults results, int type, int matrixIndex, int plateNum)
        {
            var matrix = results[matrixIndex];
            return Enumerable.Range(1, GetNumGroupsOfType(type, plateNum)).Select(groupNum => GetResultForGroup(matrix, type, groupNum, plateNum)).ToList();
        }

        /// <summary>
        /// The values of the groups a row of the fit data table stands for that were fitted: the row's group, or
        /// across plates the row's group of each plate.
        /// </summary>
        public static IEnumerable<double> GetIncludedYValues(MantaFitResult mantaFitResult, int row)
        {
            var groups = mantaFitResult.IsFitFromAverageAcrossPlates
                ? GetResults(mantaFitResult.yValuesAll, row)
                : new[] { mantaFitResult.yValuesAll[row] };
            return GetResults(groups);
        }

        /// <summary>
        /// The rows (groups) of the matrix whose value lies outside the range of the standards.
        /// </summary>
        public static List<int> GetMatrixRowsOutsideStandardsRange(Matrix matrix, double max, double min)
        {
            var rows = new List<int>();
            for (int row = 0; row < matrix.Count; row++)
            {
                var group = matrix[row];
                if (group.HasEndpoint && (group.Endpoint.Value < min || group.Endpoint.Value > max))
                    rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// The colour of a sample type: its colour in the layout, or for the Excel report its name there.
        /// </summary>
        protected string GetColorStringForSampleType(int type, bool inExcel)
        {
            return inExcel ? GetSampleTypeColourName(type) : GetColourForType(type);
        }

        protected string GetColourStringForSampleTypeInExcel(int type)
        {
            return GetColorStringForSampleType(type, true);
        }
    }
}
