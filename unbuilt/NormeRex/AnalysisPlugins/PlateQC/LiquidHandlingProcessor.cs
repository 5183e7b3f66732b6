/*
 * Computes plate quality-control statistics for every matrix of every container in an assay run
 * and gathers them into one report. The constructor loads the assay XML and the run details into a
 * PluginsInputStorage, and every other member reads from it. PerformAnalysis first takes the
 * flagged positions from the run details. For each container and matrix it then reads thresholds
 * from the plate validation section, renders heatmap images, and computes whole-plate, per-row,
 * per-column and per-sample figures, each marked Pass or Fail against those thresholds. The
 * results go to ReportCreator in container-then-matrix order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NormeRex.Analysis;
using NormeRex.Analysis.Serialization;
using NormeRex.AnalysisPlugins.PlateQC.Models;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Validation;
using NormeRex.Data.Xml;
using NormeRex.LayoutRendering;
using NormeRex.PlugIns.LayoutRendering;
using NormeRex.PlugIns.Processing;

namespace NormeRex.AnalysisPlugins.PlateQC
{
    internal class LiquidHandlingProcessor
    {
        PluginsInputStorage PluginsInputStorage { get; }
        Containers<double> Containers => PluginsInputStorage.Containers;
        Layout Layout => PluginsInputStorage.Layout;
        /// <summary>
        /// One renderer instance is handed to every ReportLayoutImages built in
        /// GenerateStatisticReport, so all matrices render through the same object.
        /// </summary>
        private readonly ILayoutRenderer _layoutRenderer = new RenderFacade();

        public LiquidHandlingProcessor(string assayXml, string assayRunDetailsFilePath)
        {
            // Containers, Layout, the assay and the run details are all read through this storage
            // object, so both inputs are loaded once, here.
            PluginsInputStorage = new PluginsInputStorage(assayXml, assayRunDetailsFilePath);
        }

        public Report PerformAnalysis(string reportPath)
        {
            // Flagged positions are collected once for the whole run and later queried per
            // container and matrix with one-based numbers.
            var flaggedPositions = RunDetailsHelpers.GetFlaggedPositions(PluginsInputStorage.AssayRunDetails);
            var statisticInfo = new StatisticInfo(Containers, Layout, flaggedPositions);


            // ToArray drives the lazy iterator to completion, so every matrix's statistics are
            // computed and its heatmap files are written before the report is created.
            var statisticReports = GenerateStatisticReports(
                statisticInfo,
                reportPath).ToArray();

            return ReportCreator.CreateStatisticReport(statisticReports, Containers);
        }

        private IEnumerable<StatisticReportInfo> GenerateStatisticReports(StatisticInfo statisticInfo, string reportPath)
        {
            // Containers and their matrices are walked with zero-based indices, container first:
            // two containers with three matrices each yield six reports, ordered (0,0), (0,1),
            // (0,2), (1,0), and so on.
            for (var containerIndex = 0; containerIndex < statisticInfo.Containers.Count; containerIndex++)
                for (var matrixIndex = 0; matrixIndex < statisticInfo.Containers[containerIndex].Count; matrixIndex++)
                    yield return GenerateStatisticReport(statisticInfo, reportPath, containerIndex, matrixIndex);
        }

        private StatisticReportInfo GenerateStatisticReport(StatisticInfo statisticInfo, string reportPath, int containerIndex, int matrixIndex)
        {
            // The same list of used positions feeds both the whole-plate mean and the whole-plate
            // CV.
            var zIndexPositionList = StatisticsHelper.GetUsedPositions(statisticInfo, containerIndex, matrixIndex).ToList();
            // Thresholds are rebuilt from the assay for every matrix. Both keys read below are
            // present, because GetThresholdsStats throws unless the plate validation section holds
            // PlatePcv and PercentDifference.
            var thresholdsStats = GetThresholdsStats();

            // This call writes the PNG and EMF files to disk, but the report keeps only their file
            // names, without the directory.
            var layoutImagePaths = new ReportLayoutImages(_layoutRenderer, Layout, Containers, reportPath).Generate(containerIndex, matrixIndex);
            var containerMean = StatisticsHelper.Mean(zIndexPositionList);
            var percentageCV = StatisticHelpers.SamplePercentageCV(zIndexPositionList);

            // One PlatePcv threshold decides the whole-plate, row and column CV verdicts, while
            // PercentDifference bounds each sample's ratio to the plate mean. Excluded positions
            // are queried with one-based container and matrix numbers and shown by position id.
            var report = new StatisticReportInfo
            {
                ZContainerNum = containerIndex,
                ZMatrixNum = matrixIndex,
                ContainerStats = new SequenceStats(
                    containerMean.DecimalPlaces(numberOfDecimalPlaces: 4),
                    GetPercentageCVAsString(percentageCV),
                    GetStockImageByCV(percentageCV, thresholdsStats["PlatePcv"].Value)),

                RowsStats = GetRowsStats(statisticInfo, containerIndex, matrixIndex, thresholdsStats["PlatePcv"].Value),
                ColsStats = GetColsStats(statisticInfo, containerIndex, matrixIndex, thresholdsStats["PlatePcv"].Value),
                Difference = GetPositionDifference(statisticInfo, containerIndex, matrixIndex, containerMean,
                    thresholdsStats["PercentDifference"].Value),
                ExcludedPositions = statisticInfo
                    .GetFlaggedPositions(containerIndex + 1, matrixIndex + 1)
                    .Select(x => statisticInfo.Layout.GetPositionId((uint)x)).ToList(),
                Notes = GetRunNotes(),
                ThresholdsStats = thresholdsStats,
                HeatmapBitmapImagePath = Path.GetFileName(layoutImagePaths.BitmapPath),
                HeatmapVectorImagePath = Path.GetFileName(layoutImagePaths.VectorPath),
            };

            return report;
        }

        private string GetRunNotes()
        {
            // A missing RunNotes element yields an empty string rather than null.
            if (PluginsInputStorage.AssayRunDetails.Assay.UserData.RunNotes == null)
                return "";

            return PluginsInputStorage.AssayRunDetails.Assay.UserData.RunNotes.Notes;
        }

        private string GetPercentageCVAsString(double percentageCV)
        {
            // Any exception from DecimalPlaces becomes a dash, so an unformattable CV still fills
            // its report cell.
            try
            {
                return percentageCV.DecimalPlaces(numberOfDecimalPlaces: 2);
            }
            catch (Exception)
            {
                return "-";
            }
        }

        private StockImageType GetStockImageByCV(double calculatedPCv, double platePcv)
        {
            // Passes when the CV is at or below the threshold: with PlatePcv 5, a CV of 5.0 passes
            // and 5.01 fails. A NaN CV also passes, because NaN > threshold is false.
            var stockImageType = !(calculatedPCv > platePcv) ? StockImageType.Pass : StockImageType.Fail;
            return stockImageType;
        }


        /// <summary>
        /// Reads PlatePcv and PercentDifference from the first PlateValidation section as
        /// title/value pairs keyed by id. When the run carries user table data, the dictionary is
        /// rebuilt from every parameter in that section, and a parameter whose TransNum appears in
        /// ArrayTransNums takes the table entry at the same position as its value.
        /// </summary>
        private Dictionary<string, KeyValuePair<string, double>> GetThresholdsStats()
        {
            var thresholds = new Dictionary<string, KeyValuePair<string, double>>();
            var plateValidationSections = PluginsInputStorage.Assay.sections
                .Where(x => x.id == assaySectionID.PlateValidation)
                .ToList();
            // A missing section or parameter throws ArgumentNullException with a message naming
            // what is absent; only the first PlateValidation section is consulted.
            if (!plateValidationSections.Any())
                throw new ArgumentNullException($"Cannot find section with \"{assaySectionID.PlateValidation}\" Id in *.assay.xml file.");

            var platePcvOriginalValues = plateValidationSections.First().ParamEntry.Where(x => x.id == "PlatePcv").ToList();
            if (!platePcvOriginalValues.Any())
                throw new ArgumentNullException($"Cannot find parameter with \"PlatePcv\" Id in section \"{assaySectionID.PlateValidation}\" in *.assay.xml file.");
            thresholds.Add("PlatePcv", new KeyValuePair<string, double>(platePcvOriginalValues.First().NameTitle, platePcvOriginalValues.First().Data));

            var percentDifferenceOriginalValues = plateValidationSections.First().ParamEntry.Where(x => x.id == "PercentDifference").ToList();
            if (!percentDifferenceOriginalValues.Any())
                throw new ArgumentNullException($"Cannot find parameter with \"PercentDifference\" Id in section \"{assaySectionID.PlateValidation}\" in *.assay.xml file.");

            thresholds.Add("PercentDifference",
                new KeyValuePair<string, double>(percentDifferenceOriginalValues.First().NameTitle, percentDifferenceOriginalValues.First().Data));


            // Clear drops the two default pairs; both ids come back in the loop below, which
            // covers every entry of that same section.
            if (PluginsInputStorage.AssayRunDetails.Assay.UserData.TableData.Any())
            {
                thresholds.Clear();
                // ArrayTransNums is a CSV list of integers that runs parallel to TableData:
                // position i names the TransNum whose value is TableData[i].
                var tableDataOrderIds = CsvFormatter.ReadCsvToInts(PluginsInputStorage.AssayRunDetails.Assay.ArrayTransNums).ToList();
                // Each parameter entry is visited once, even when TransNums repeat.
                foreach (var paramEntry in plateValidationSections.First().ParamEntry)
                {
                    var paramEntryNum = paramEntry.TransNum;
                    var paramEntryId = paramEntry.id;
                    var paramEntryTitle = paramEntry.NameTitle;
                    var paramEntryValue = paramEntry.Data;
                    if (tableDataOrderIds.Contains(paramEntryNum))
                    {
                        // Example: ArrayTransNums "3,7" and TableData ["12.5","20"] give an entry
                        // with TransNum 7 the index 1 and the value 20. If a TransNum is listed
                        // twice, IndexOf takes its first position, and the value is converted with
                        // the invariant culture.
                        var orderNum = tableDataOrderIds.IndexOf(paramEntryNum);
                        paramEntryValue = Convert.ToDouble(PluginsInputStorage.AssayRunDetails.Assay.UserData.TableData[orderNum], CultureInfo.InvariantCulture);
                    }

                    // Add throws if two entries in the section share an id.
                    thresholds.Add(paramEntryId, new KeyValuePair<string, double>(paramEntryTitle, paramEntryValue));
                }
            }

            return thresholds;
        }

        /// <summary>
        /// Builds one table row per unflagged sample number, from container.LowestGroupNum(5) to
        /// container.HighestGroupNum(5). Each row holds the measurement (four places), its
        /// difference from the plate mean (two places), the sample name and colour, the sample's
        /// first well id, and a verdict against maxDiff.
        /// </summary>
        private List<DifferenceGroupTableRowInfo> GetPositionDifference(StatisticInfo statisticInfo, int zContainer, int matrix, double mean, double maxDiff)
        {
            var differenceGroup = new List<DifferenceGroupTableRowInfo>();
            var measurements = StatisticsHelper.GetAllPositions(statisticInfo, zContainer, matrix);
            var flaggedPositions = statisticInfo.GetFlaggedPositions(zContainer + 1, matrix + 1);
            // The plate index is mapped to the layout's container index, which PositionIds needs,
            // while GetCorrespondingContainer takes the plate index directly.
            var indexZContainer = Layout.GetContainerIndexByPlateIndex(zContainer);
            Container container = Layout.GetCorrespondingContainer(zContainer);
            int minSampleNum = container.LowestGroupNum(5);
            int maxSampleNum = container.HighestGroupNum(5);

            for (int sampleNum = minSampleNum; sampleNum <= maxSampleNum; sampleNum++)
            {
                // Sample numbers found in the flagged list are skipped and get no row.
                if (flaggedPositions.Contains(sampleNum))
                    continue;
                // Sample numbers are one-based and the measurement list is zero-based, so sample 1
                // reads measurements[0].
                var measurement = measurements[sampleNum - 1];
                // When a sample occupies several wells, only its first position id is shown.
                var sampleIndexPositionId = statisticInfo.Layout.PositionIds(indexZContainer, new SampleInfo(5, sampleNum)).First();
                var sample = statisticInfo.Layout.SampleName(new SampleInfo(5, sampleNum));
                // The colour comes from the first sample type whose name is a prefix of the sample
                // name; First throws if none matches.
                var color = statisticInfo.Layout.SampleTypes.First(x => sample.StartsWith(x.Name)).Colour;
                var difference = StatisticsHelper.GetDifference(measurement, mean);
                // A NaN difference is written as the invariant text "NaN" instead of going through
                // DecimalPlaces.
                var positionDifference = new DifferenceGroupTableRowInfo
                {
                    Color = color,
                    Difference = double.IsNaN(difference) ? double.NaN.ToString(CultureInfo.InvariantCulture) : difference.DecimalPlaces(numberOfDecimalPlaces: 2),
                    Measurements = measurement.DecimalPlaces(numberOfDecimalPlaces: 4),
                    Sample = sample,
                    Well = sampleIndexPositionId,
                    StockImage = GetStockImageByPosValue(measurement, maxDiff, mean)
                };
                differenceGroup.Add(positionDifference);
            }
            return differenceGroup;
        }


        /// <summary>
        /// Columns are numbered 1 to ItemsInRow, since a row holds one item per column. Each key
        /// maps to that column's mean (four places), CV (two places) and verdict against platePCv.
        /// An empty column gets dashes and is built without a stock image argument.
        /// </summary>
        private Dictionary<int, SequenceStats> GetColsStats(StatisticInfo statisticInfo, int container, int matrix, double platePCv)
        {
            var statColumns = new Dictionary<int, SequenceStats>();
            for (int col = 1; col <= statisticInfo.ItemsInRow; col++)
            {
                var column = StatisticsHelper.GetColumn(statisticInfo, col, container, matrix).ToList();
                if (!column.Any())
                {
                    statColumns.Add(col, new SequenceStats("-", "-"));
                }
                else
                {
                    var percentageCV = StatisticHelpers.SamplePercentageCV(column);
                    string percentageCVstring;
                    // A formatting failure shows a dash, while the raw CV value still decides the
                    // verdict below.
                    try
                    {
                        percentageCVstring = percentageCV.DecimalPlaces(numberOfDecimalPlaces: 2);
                    }
                    catch (Exception)
                    {
                        percentageCVstring = "-";
                    }
                    var mean = StatisticsHelper.Mean(column);
                    statColumns.Add(col, new SequenceStats(mean.DecimalPlaces(numberOfDecimalPlaces: 4), percentageCVstring, GetStockImageByCV(percentageCV, platePCv)));
                }
            }

            return statColumns;
        }

        /// <summary>
        /// Works like GetColsStats, but over rows 1 to ItemsInCol, the number of items in a column.
        /// Keys are one-based row numbers, and empty rows get dashes.
        /// </summary>
        private Dictionary<int, SequenceStats> GetRowsStats(StatisticInfo statisticInfo, int container, int matrix, double platePCv)
        {
            var statRows = new Dictionary<int, SequenceStats>();
            for (int row = 1; row <= statisticInfo.ItemsInCol; row++)
            {
                var statRow = StatisticsHelper.GetRow(statisticInfo, row, container, matrix).ToList();
                if (!statRow.Any())
                {
                    statRows.Add(row, new SequenceStats("-", "-"));
                }
                else
                {
                    var percentageCV = StatisticHelpers.SamplePercentageCV(statRow);
                    string percentageCVstring;
                    try
                    {
                        percentageCVstring = percentageCV.DecimalPlaces(numberOfDecimalPlaces: 2);
                    }
                    catch (Exception)
                    {
                        percentageCVstring = "-";
                    }
                    var mean = StatisticsHelper.Mean(statRow);
                    statRows.Add(row, new SequenceStats(mean.DecimalPlaces(numberOfDecimalPlaces: 4), percentageCVstring, GetStockImageByCV(percentageCV, platePCv)));

                }
            }

            return statRows;
        }

        /// <summary>
        /// Passes when containerMean / measurement lies strictly inside (1 - maxDiff/100, 1 +
        /// maxDiff/100). With maxDiff 20 the window is (0.8, 1.2): a mean of 1.0 and a measurement
        /// of 0.9 give 1.111 and pass, while a measurement of 0.8 gives 1.25 and fails.
        /// </summary>
        private StockImageType GetStockImageByPosValue(double measurements, double maxDiff, double containerMean)
        {
            // Both values are rounded to four places first so the check agrees with the four-place
            // figures shown in the report; NaN is kept as it is, and the decimal casts throw for
            // out-of-range values.
            measurements = double.IsNaN(measurements) ? measurements : (double)Math.Round((decimal)measurements, 4);
            containerMean = double.IsNaN(containerMean) ? containerMean : (double)Math.Round((decimal)containerMean, 4);
            var leftRange = 1 - (maxDiff / 100);
            var rightRange = 1 + (maxDiff / 100);
            // A NaN on either side makes the ratio NaN, so both comparisons are false and the
            // result is Fail. A zero measurement with a positive mean gives infinity, which also
            // fails.
            var ratio = containerMean / measurements;
            var stockImageType = ratio > leftRange && ratio < rightRange ? StockImageType.Pass : StockImageType.Fail;
            return stockImageType;
        }

    }
}
