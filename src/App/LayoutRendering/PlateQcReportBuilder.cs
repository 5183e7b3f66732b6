/*
 * Builds a plate QC report from an assay file and run data. For each matrix of each container it
 * computes the mean and percentage CV of the used positions, per-row and per-column stats, and a
 * per-group difference table against that mean, and it renders heatmap images. Thresholds come
 * from the assay's THRESHOLD section, or from the run's table data matched by transformation
 * number. CreateReport is the entry point: it reads flagged positions first and passes them into
 * StatisticInfo, then turns the lazily yielded infos into an array for ReportCreator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NormeRex.AnalysisPlugins.PlateQC;
using NormeRex.AnalysisPlugins.PlateQC.Models;
using NormeRex.Analysis.Serialization;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.LayoutRendering;
using NormeRex.PlugIns;
using NormeRex.PlugIns.LayoutRendering;

namespace App.LayoutRendering
{
    using CultureInfoHolder = NormeRex.Analysis.Expressions.CultureInfoHolder;
    using NormeRexMeasurementsConstants = NormeRex.Data.Helpers.NormeRexMeasurementsConstants;

    class PlateQcReportBuilder
    {
        private readonly PluginsInputStorage _pluginsInputStorage;
        /// <summary>
        /// One renderer instance is shared by every LayoutImageExporter this builder creates.
        /// </summary>
        private readonly ILayoutRenderer _layoutRenderer = new RenderFacade();

        /// <summary>
        /// Both arguments go straight into PluginsInputStorage, and every property below reads its
        /// containers, layout and assay from that one object.
        /// </summary>
        public PlateQcReportBuilder(string assayFilePath, string data)
        {
            _pluginsInputStorage = new PluginsInputStorage(assayFilePath, data);
        }

        private PluginsInputStorage PluginsInputStorage => _pluginsInputStorage;

        private Containers<double> Containers => PluginsInputStorage.Containers;

        private Layout Layout => PluginsInputStorage.Layout;

        public Report CreateReport(string containerName)
        {
            // Flagged positions are taken from the run details before any statistic, so
            // StatisticInfo and the difference table can leave them out.
            var flaggedPositions = RunDetailsHelpers.GetFlaggedPositions(PluginsInputStorage.AssayRunDetails);
            var statisticInfo = new StatisticInfo(Containers, Layout, flaggedPositions);
            var container = CreateStatisticReportInfos(statisticInfo, containerName);
            return ReportCreator.CreateStatisticReport(container.ToArray(), Containers);
        }

        private IEnumerable<StatisticReportInfo> CreateStatisticReportInfos(StatisticInfo statisticInfo,
            string containerName)
        {
            // Yields one info per container and matrix pair, with zero-based indices, and builds
            // each one only when ToArray enumerates it. For example, two containers with three
            // matrices each give six infos: (0,0), (0,1), (0,2), (1,0) and so on.
            for (var zContainerNum = 0; zContainerNum < statisticInfo.Containers.Count; zContainerNum++)
            for (var zMatrixNum = 0; zMatrixNum < statisticInfo.Containers[zContainerNum].Count; zMatrixNum++)
                yield return CreateStatisticReportInfo(statisticInfo, containerName, zContainerNum, zMatrixNum);
        }

        private StatisticReportInfo CreateStatisticReportInfo(StatisticInfo statisticInfo,
            string containerName, int zContainerNum, int zMatrixNum)
        {
            var containerValues = StatisticsHelper.GetUsedPositions(statisticInfo, zContainerNum, zMatrixNum).ToList();
            // The thresholds are reread for every matrix, so a missing section or parameter throws
            // on the first info that is enumerated.
            var thresholds = GetThresholdValues();
            // Images are rendered per matrix, but the report keeps only the file names of the
            // bitmap and vector paths.
            var heatmapPaths =
                new LayoutImageExporter(_layoutRenderer, Layout, Containers, containerName).RenderImages(
                    zContainerNum, zMatrixNum);

            var containerMean = StatisticsHelper.Mean(containerValues);
            var containerPcv = StatisticHelpers.SamplePercentageCV(containerValues);
            // The PlatePcv threshold checks the container, the rows and the columns alike. Flagged
            // positions are looked up with one-based indices (zContainerNum + 1), while the other
            // helpers take the zero-based ones.
            var reportInfo = new StatisticReportInfo
            {
                ZContainerNum = zContainerNum,
                ZMatrixNum = zMatrixNum,
                ContainerStats =
                    new SequenceStats(containerMean.DecimalPlaces(4, CultureInfoHolder.Culture), FormatDecimalPlaces(containerPcv),
                        getConforms(containerPcv, thresholds["PlatePcv"].Value)),
                RowsStats = getRowsSequenceStats(statisticInfo, zContainerNum, zMatrixNum, thresholds["PlatePcv"].Value),
                ColsStats = getColsSequenceStats(statisticInfo, zContainerNum, zMatrixNum, thresholds["PlatePcv"].Value),
                Difference = getDifferenceInfo(statisticInfo, zContainerNum, zMatrixNum, containerMean,
                    thresholds["PercentDifference"].Value),
                ExcludedPositions = statisticInfo.GetFlaggedPositions(zContainerNum + 1, zMatrixNum + 1)
                    .Select(x => statisticInfo.Layout.GetPositionId((uint) x)).ToList(),
                Notes = getNotes(),
                ThresholdsStats = thresholds,
                HeatmapBitmapImagePath = Path.GetFileName(heatmapPaths.BitmapPath),
                HeatmapVectorImagePath = Path.GetFileName(heatmapPaths.VectorPath)
            };
            return reportInfo;
        }

        private string getNotes()
        {
            // A null RunNotes gives an empty string, so the report never receives null notes.
            if (PluginsInputStorage.AssayRunDetails.Assay.UserData.RunNotes == null)
                return "";

            return PluginsInputStorage.AssayRunDetails.Assay.UserData.RunNotes.Notes;
        }

        /// <summary>
        /// Any exception thrown while formatting turns into "-", so one bad CV never stops the
        /// whole report.
        /// </summary>
        private string FormatDecimalPlaces(double value)
        {
            try
            {
                return value.DecimalPlaces(2, CultureInfoHolder.Culture);
            }
            catch (Exception)
            {
                return "-";
            }
        }

        private StockImageType getConforms(double pcv, double setPlatePcv)
        {
            // The comparison is strict, so a CV equal to the threshold passes. With 5.0 against
            // 5.0 the result is Tick16.
            return pcv > setPlatePcv ? StockImageType.Cross16 : StockImageType.Tick16;
        }

        private Dictionary<string, KeyValuePair<string, double>> GetThresholdValues()
        {
            var container = new Dictionary<string, KeyValuePair<string, double>>();
            // Only the first THRESHOLD section is read later, and having none throws before
            // anything else runs.
            var sections = PluginsInputStorage.Assay.sections.Where(x => x.id == assaySectionID.THRESHOLD).ToList();
            if (!sections.Any())
            {
                throw new ArgumentNullException(string.Format("Cannot find section with \"{0}\" Id in *.assay.xml file.",
                    assaySectionID.THRESHOLD));
            }

            // If several entries share the id, the first one is used.
            var pcv = sections.First().ParamEntry.Where(x => x.id.Equals("PlatePcv")).ToList();
            if (!pcv.Any())
            {
                throw new ArgumentNullException(
                    string.Format("Cannot find parameter with \"PlatePcv\" Id in section \"{0}\" in *.assay.xml file.",
                        assaySectionID.THRESHOLD));
            }

            container.Add("PlatePcv", new KeyValuePair<string, double>(pcv.First().NameTitle, pcv.First().Data));

            var difference = sections.First().ParamEntry.Where(x => x.id.Equals("PercentDifference")).ToList();
            if (!difference.Any())
            {
                throw new ArgumentNullException(
                    string.Format(
                        "Cannot find parameter with \"PercentDifference\" Id in section \"{0}\" in *.assay.xml file.",
                        assaySectionID.THRESHOLD));
            }

            container.Add("PercentDifference",
                new KeyValuePair<string, double>(difference.First().NameTitle, difference.First().Data));

            // When the run carries table data, the two fixed entries are discarded and every entry
            // of the section is added under its own id. PlatePcv and PercentDifference are still
            // present because they were found in the same section. A repeated id would make Add
            // throw.
            if (PluginsInputStorage.AssayRunDetails.Assay.UserData.TableData?.Any() == true)
            {
                container.Clear();
                // IndexOf returns the first match, so a repeated transformation number always
                // reads the earlier column.
                var transformationNumbers =
                    PluginsInputStorage.AssayRunDetails.Assay.ArrayTransNums.ReadCsvToInts(CultureInfoHolder.Culture).ToList();
                // Each parameter entry is visited once, even when TransNums repeat.
                foreach (var entry in sections.First().ParamEntry)
                {
                    var id = entry.TransNum;
                    var parameterId = entry.id;
                    var name = entry.NameTitle;
                    var value = entry.Data;
                    // Example: with ArrayTransNums "3,7", an entry with TransNum 7 finds index 1
                    // and takes TableData[1], parsed with the invariant culture. An entry whose
                    // TransNum is not listed keeps its assay value.
                    if (transformationNumbers.Contains(id))
                    {
                        var index = transformationNumbers.IndexOf(id);
                        value = Convert.ToDouble(PluginsInputStorage.AssayRunDetails.Assay.UserData.TableData[index], CultureInfo.InvariantCulture);
                    }

                    container.Add(parameterId, new KeyValuePair<string, double>(name, value));
                }
            }

            return container;
        }

        private List<DifferenceGroupTableRowInfo> getDifferenceInfo(StatisticInfo statisticInfo, int zContainerNum,
            int zMatrixNum, double mean, double percentDifference)
        {
            List<DifferenceGroupTableRowInfo> differenceList = new List<DifferenceGroupTableRowInfo>();
            // All positions are fetched, including flagged ones, so group number i can index the
            // list directly as values[i - 1].
            List<double> values = StatisticsHelper.GetAllPositions(statisticInfo, zContainerNum, zMatrixNum);
            List<int> flagged = statisticInfo.GetFlaggedPositions(zContainerNum + 1, zMatrixNum + 1);
            // The layout container index is separate from the plate index used everywhere else,
            // and only PositionIds below needs it.
            int containerIndex = Layout.GetContainerIndexByPlateIndex(zContainerNum);
            Container container = Layout.GetCorrespondingContainer(zContainerNum);
            // Every group number from the lowest to the highest unknown-sample group is visited. A
            // number with no group still reaches values[i - 1] and the layout lookups.
            int lowestGroup = container.LowestGroupNum(NormeRexMeasurementsConstants.UnknownSampleId);
            int highestGroup = container.HighestGroupNum(NormeRexMeasurementsConstants.UnknownSampleId);

            for (int i = lowestGroup; i <= highestGroup; i++)
            {
                if (!flagged.Contains(i))
                {
                    // Group 1 maps to index 0. The list is assumed to hold at least highestGroup
                    // values.
                    var value = values[i - 1];
                    var position = statisticInfo.Layout
                        .PositionIds(containerIndex, new SampleInfo(NormeRexMeasurementsConstants.UnknownSampleId, i, null)).First();
                    var sampleName = statisticInfo.Layout.SampleName(new SampleInfo(NormeRexMeasurementsConstants.UnknownSampleId, i, null));
                    // The colour comes from the first sample type whose name is a prefix of the
                    // sample name. First throws if no type matches.
                    var color = statisticInfo.Layout.SampleTypes.First(x => sampleName.StartsWith(x.Name)).Colour;
                    // A NaN difference is written as invariant "NaN" text, because it bypasses the
                    // culture formatting.
                    var difference = StatisticsHelper.GetDifference(value, mean);
                    differenceList.Add(new DifferenceGroupTableRowInfo
                    {
                        Color = color,
                        Difference =
                            !Double.IsNaN(difference)
                                ? difference.DecimalPlaces(2, CultureInfoHolder.Culture)
                                : Double.NaN.ToString(CultureInfo.InvariantCulture),
                        Measurements = value.DecimalPlaces(4, CultureInfoHolder.Culture),
                        Sample = sampleName,
                        Well = position,
                        StockImage = getConforms(value, percentDifference, mean)
                    });
                }
            }

            return differenceList;
        }

        private Dictionary<int, SequenceStats> getColsSequenceStats(StatisticInfo statisticInfo, int zContainerNum,
            int zMatrixNum, double pcv)
        {
            var usedPositions = new Dictionary<int, SequenceStats>();
            // Columns run from 1 to ItemsInRow. A column with no values gets "-" for mean and CV
            // and no conformance image.
            for (var col = 1; col <= statisticInfo.ItemsInRow; col++)
            {
                List<double> items = StatisticsHelper.GetColumn(statisticInfo, col, zContainerNum, zMatrixNum).ToList();
                if (!items.Any())
                {
                    usedPositions.Add(col, new SequenceStats("-", "-"));
                    continue;
                }

                // The column CV is formatted with the same "-" fallback as FormatDecimalPlaces,
                // and the unformatted value is still checked against the threshold.
                double sampleCvp = StatisticHelpers.SamplePercentageCV(items);
                string formattedSampleCvp;
                try
                {
                    formattedSampleCvp = sampleCvp.DecimalPlaces(2, CultureInfoHolder.Culture);
                }
                catch (Exception)
                {
                    formattedSampleCvp = "-";
                }

                var mean = StatisticsHelper.Mean(items);
                var stats = new SequenceStats(mean.DecimalPlaces(4, CultureInfoHolder.Culture), formattedSampleCvp,
                    getConforms(sampleCvp, pcv));
                usedPositions.Add(col, stats);
            }

            return usedPositions;
        }

        private Dictionary<int, SequenceStats> getRowsSequenceStats(StatisticInfo statisticInfo, int zContainerNum,
            int zMatrixNum, double pcv)
        {
            var usedPositions = new Dictionary<int, SequenceStats>();
            // Rows run from 1 to ItemsInCol. Note the swap: rows are counted by items in a column,
            // and columns by items in a row.
            for (var row = 1; row <= statisticInfo.ItemsInCol; row++)
            {
                List<double> items = StatisticsHelper.GetRow(statisticInfo, row, zContainerNum, zMatrixNum).ToList();
                if (!items.Any())
                {
                    usedPositions.Add(row, new SequenceStats("-", "-"));
                    continue;
                }

                // The row CV is compared unformatted, so a CV that could not be formatted still
                // gets a tick or cross.
                double sampleCvp = StatisticHelpers.SamplePercentageCV(items);
                string formattedSampleCvp;
                try
                {
                    formattedSampleCvp = sampleCvp.DecimalPlaces(2, CultureInfoHolder.Culture);
                }
                catch (Exception)
                {
                    formattedSampleCvp = "-";
                }

                var mean = StatisticsHelper.Mean(items);
                var stats = new SequenceStats(mean.DecimalPlaces(4, CultureInfoHolder.Culture), formattedSampleCvp,
                    getConforms(sampleCvp, pcv));
                usedPositions.Add(row, stats);
            }

            return usedPositions;
        }

        private StockImageType getConforms(double value, double percent, double mean)
        {
            // Both numbers are rounded to 4 places through decimal, so the check uses the same
            // digits the report shows. NaN is kept as it is and fails; casting infinity to
            // decimal throws.
            value = Double.IsNaN(value) ? value : (double) Math.Round((decimal) value, 4);
            mean = Double.IsNaN(mean) ? mean : (double) Math.Round((decimal) mean, 4);
            // The bounds are exclusive. With percent 10 they are 0.9 and 1.1, and mean / value
            // must fall strictly between them. Mean 100 with value 95 gives 1.0526, a Tick16,
            // while value 80 gives 1.25, a Cross16.
            var min = 1 - percent / 100;
            var max = 1 + percent / 100;
            // A value of 0 with a nonzero mean makes the ratio infinite, which lies outside both
            // bounds and gives Cross16.
            var ratio = mean / value;
            if (ratio > min && ratio < max)
            {
                return StockImageType.Tick16;
            }

            return StockImageType.Cross16;
        }
    }
}
