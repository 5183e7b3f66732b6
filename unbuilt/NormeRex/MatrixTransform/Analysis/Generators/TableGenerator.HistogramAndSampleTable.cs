/*
 * Builds per-plate report pieces from layout, matrix data and configuration: L-shaped marker lines
 * on curve charts, a dictionary of fit outputs, a bar histogram of sample-group averages, a QC
 * placeholder and sample tables. Shared state includes _layout for groups, positions and colours,
 * _matricesInfo for matrix metadata, and _config with _reportContents for transform report items.
 * The sample table is built in a fixed order. Options are copied from the table definition first,
 * then the evaluator provider is reset, then one row per sample group is filled. Conditional
 * formatting follows, and transform report-content columns come last. Those columns are placed
 * using IncludedReportContent and AddItem.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using static NormeRex.Data.Layout.LayoutDetails;

#endregion

namespace NormeRex.MatrixTransform.Analysis.Generators
{
    public partial class TableGenerator : IDisposable
    {
        /// <summary>
        /// Points lying left of or below the chart's minimum corner are skipped; a point exactly on
        /// a minimum still passes. Otherwise the plain point goes to the analysis control and a
        /// three-point line goes to the report chart.
        /// </summary>
        private void AddLineToCharts(CurveOverlayContext context, Transforms.StandardCurveFit.EvaluationPoint point, string colour)
        {
            if (context.MinX > point.X || context.MinY > point.Y)
            {
                return;
            }

            // The three-point list is built before either series because only the report chart
            // uses it; the analysis control gets the bare point.
            var points = GetEvaluationPlotPoints(point, context.MinX, context.MinY);
            AddLineToAnalysisControl(context, point, colour);
            AddLineToReportChart(context, points, colour);
        }

        /// <summary>
        /// The analysis-control series holds only the single evaluated point, drawn with a line
        /// marker. Flagging is switched off so the overlay cannot be flagged like measured data.
        /// </summary>
        private void AddLineToAnalysisControl(CurveOverlayContext context, Transforms.StandardCurveFit.EvaluationPoint point, string colour)
        {
            var appearance = new ChartTypeDataSeriesAppearance
            {
                Marker = Marker.Line,
                MarkerSpecified = true,
                MarkerColour = colour,
                LineColour = colour,
                LineShow = true,
                LineShowSpecified = true,
            };
            var series = new ChartTypeDataSeries
            {
                AllowFlagging = false,
                AllowFlaggingSpecified = true,
                Name = point.Name,
                Type = ChartTypeDataSeriesType.@base,
                Hidden = false,
                HiddenSpecified = true,
                Appearance = appearance,
                Point = new ChartTypeDataSeriesPoint[]
                    {new ChartTypeDataSeriesPoint {X = point.X, Y = point.Y}},
            };
            context.AnalysisControlSeries.Add(series);
        }

        /// <summary>
        /// The series takes its name from the first point, so the list must be non-empty;
        /// GetEvaluationPlotPoints always supplies three. X is rounded to 10 significant figures
        /// while Y is kept as is, and no marker is drawn, so only the connecting line shows.
        /// </summary>
        private void AddLineToReportChart(CurveOverlayContext context, List<Transforms.StandardCurveFit.EvaluationPoint> dataPoints, string colour)
        {
            var series = new ReportChartSeries
            {
                Name = dataPoints[0].Name,
                Type = ReportChartSeriesType.@base,
                Hidden = true,
                HiddenSpecified = true,
                Point = dataPoints.Select(p => new ReportChartSeriesPoint
                    {
                        X = NumericalFormatting.SignificantFigures(p.X, 10),
                        Y = p.Y,
                    }).ToArray(),
                Appearance = new ReportChartSeriesAppearance
                    {
                        Marker = ReportChartSeriesAppearanceMarker.none,
                        MarkerSpecified = true,
                        MarkerColour = colour,
                        LineColour = colour,
                    },
            };
            context.ReportChartSeries.Add(series);
        }

        /// <summary>
        /// Gives a path from the y-axis across to the point and down to the x-axis. Example: minX
        /// 0, minY 0, point (5, 2) gives (0, 2), (5, 2), (5, 0). Only the middle point keeps the
        /// description.
        /// </summary>
        private static List<Transforms.StandardCurveFit.EvaluationPoint> GetEvaluationPlotPoints(Transforms.StandardCurveFit.EvaluationPoint point,
                                                                                                 double minX, double minY)
        {
            return new List<Transforms.StandardCurveFit.EvaluationPoint>
                {
                    new Transforms.StandardCurveFit.EvaluationPoint(minX, point.Y, string.Empty, point.Name),
                    new Transforms.StandardCurveFit.EvaluationPoint(point.X, point.Y, point.Description, point.Name),
                    new Transforms.StandardCurveFit.EvaluationPoint(point.X, minY, string.Empty, point.Name),
                };
        }

        /// <summary>
        /// Flattens a fit into name/value pairs: fit parameters under their own names, then
        /// goodness measures under the user-input name mapped to their type. Dictionary.Add throws
        /// ArgumentException if two entries produce the same key, for example a parameter named
        /// like a goodness measure.
        /// </summary>
        private Dictionary<string, double> GetTransformFitOutputVariables(CurveFits.CurveFitBase curveFit)
        {
            var output = new Dictionary<string, double>();
            if (curveFit.FitParameters != null)
            {
                foreach (FitParameter fp in curveFit.FitParameters)
                {
                    output.Add(fp.Parameter, fp.Value);
                }
            }
            if (curveFit.GoodnessMeasures != null)
            {
                foreach (GoodnessMeasure goodnessMeasure in curveFit.GoodnessMeasures)
                {
                    // Goodness types without a user-input name are left out. The key is found by
                    // reverse lookup, taking the first name whose value matches the type.
                    if (CurveFitHelper.GoodnessParametersUserInputName.ContainsValue(goodnessMeasure.Type))
                    {
                        output.Add(CurveFitHelper.GoodnessParametersUserInputName.First(x => x.Value == goodnessMeasure.Type).Key,
                                   goodnessMeasure.Value);
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Returns null when the histogram is excluded, its matrix is unknown or not a Quantity
        /// matrix, no sample types resolve, or this plate has no group of those types. Otherwise
        /// each matching group becomes one bar whose height is the mean of its values.
        /// </summary>
        private ITableData GenerateHistogram(Containers<double> pmc, int zContainerNum,
                                             MatrixTransformAnalysisReportHistogram mtaHistogram)
        {
            if (!mtaHistogram.Include || !_matricesInfo.ContainsKey(mtaHistogram.MatrixId) || _matricesInfo[mtaHistogram.MatrixId].Type != assayMatrixType.Quantity)
            {
                return null;
            }
            var types = mtaHistogram.Types.ResolveSampleTypes(_layout).ToArray();
            // The plate number is translated to a layout container index, because the layout calls
            // below are keyed by container index.
            var containerIndex = _layout.GetContainerIndexByPlateIndex(zContainerNum);
            if (types.Length == 0 || !_layout.SampleGroups(containerIndex).Any(x => types.Contains(x.TypeId)))
            {
                return null;
            }
            var matrixInfo = _matricesInfo[mtaHistogram.MatrixId];
            var containerInfo = matrixInfo.GetContainerMatrixInfo(zContainerNum);
            // Units go on a second line in parentheses. For example, name "Conc" with units
            // "ng/ml" gives "Conc\n(ng/ml)", and empty units give just "Conc".
            var yAxisTitle = !string.IsNullOrEmpty(containerInfo.Units) ? containerInfo.Name + "\n" + string.Format("({0})", containerInfo.Units) : containerInfo.Name;
            var matrixIndex = matrixInfo.Index;

            // The quantity matrix for this plate is read as a one-dimensional matrix indexed by
            // position.
            var plate = (Matrix1D<double>)pmc[zContainerNum][matrixIndex];
            var dataPoints = new List<ReportChartSeriesPoint>();
            var list = _layout.SampleGroups(containerIndex).Where(x => types.Contains(x.TypeId)).ToList();
            foreach (var sample in list)
            {
                var positions = _layout.Positions(containerIndex, sample);
                var sampleValues = plate.GetValuesByPositions(positions, false).ToList();
                // Groups with no values at their positions are skipped, so Average is never called
                // on an empty list.
                if (sampleValues.Count == 0)
                {
                    continue;
                }
                var averageSampleValue = sampleValues.Average();
                dataPoints.Add(new ReportChartSeriesPoint
                                   {
                                       Colour = _layout.GetSampleColor(sample),
                                       X = GetSampleName(sample, zContainerNum),
                                       Y = averageSampleValue,
                                   });
                // Error bars are attached to the bar just added, computed from the same raw values
                // as its mean. None is used when the definition does not specify a type.
                CurveFitHelper.AddPointErrorBars(mtaHistogram.ErrorBarsSpecified
                                                     ? mtaHistogram.ErrorBars
                                                     : ErrorBarsType.None, dataPoints[dataPoints.Count - 1], sampleValues);
            }
            // Customization is resolved against the bar chart type here. It is validated under the
            // "Histogram" label with the item id before being attached at the end.
            var chartCustomization = CurveFitHelper.UpdateCustomization(mtaHistogram.ChartCustomization, CustomizationOriginalTransformType.Bar);
            var histogramData = new ChartData
                {
                    Id = AddPlateNumToId(mtaHistogram.Id, pmc, zContainerNum),
                    XAxisType = ChartAxisType.linear,
                    YAxisType = ChartAxisType.linear,
                    ChartTitle = mtaHistogram.Title.ApplyMacros(zContainerNum),
                    SheetName = mtaHistogram.SheetName.ApplyMacros(zContainerNum),
                    XMinSpecified = false,
                    XMaxSpecified = false,
                };
            // All bars sit in one unnamed series with its legend entry turned off. Each point
            // carries its own sample colour.
            histogramData.ChartSeries = new List<ReportChartSeries>
                {
                    new ReportChartSeries
                        {
                            Hidden = true,
                            HiddenSpecified = true,
                            Type = ReportChartSeriesType.@base,
                            ShowLegend = false,
                            ShowLegendSpecified = true,
                            Name = string.Empty,
                            Point = dataPoints.ToArray(),
                        },
                };
            histogramData.XAxisTitle = string.Empty;
            histogramData.YAxisTitle = yAxisTitle;
            histogramData.Type = ReportChartType.bar;
            histogramData.ChartCustomization.ShowLegends = true;

            CurveFitHelper.ValidateReportCustomization(chartCustomization, "Histogram", mtaHistogram.Id);
            histogramData.ChartCustomization = chartCustomization;
            return histogramData;
        }

        /// <summary>
        /// QC results are only reserved here: the placeholder carries id, sheet name and title,
        /// with "Quality Control" used when no title is given. Macros are applied for this plate.
        /// </summary>
        private ITableData GenerateQCContentPlaceHolder(MatrixTransformAnalysisReportQCResults item, Containers<double> pmc, int zContainerNum)
        {
            if (!item.Include)
            {
                return null;
            }

            return new QCResultsData
            {
                Id = AddPlateNumToId(item.Id, pmc, zContainerNum),
                SheetName = item.SheetName.ApplyMacros(zContainerNum),
                Title = (!string.IsNullOrEmpty(item.Title) ? item.Title : "Quality Control").ApplyMacros(zContainerNum),
            };
        }

        /// <summary>
        /// Returns null when the table is excluded. Otherwise it builds one row per sample group,
        /// with one cell per matrix column.
        /// </summary>
        private ITableData GenerateSampleTable(Containers<double> pmc, int zContainerNum, MatrixTransformAnalysisReportSampleTable mtaTable)
        {
            if (!mtaTable.Include)
            {
                return null;
            }
            var matrixIdToInfo = GetMatrixForCurrentSampleTable(mtaTable, zContainerNum);
            // Headers use the same name-plus-units rule as the histogram axis, joined with
            // Environment.NewLine. Sample numbers are shown only when both specified and true.
            // Icons are shown unless explicitly turned off.
            var table = new SampleTableData
                {
                    Id = AddPlateNumToId(mtaTable.Id, pmc, zContainerNum),
                    Title = mtaTable.Title.ApplyMacros(zContainerNum),
                    SheetName = mtaTable.SheetName.ApplyMacros(zContainerNum),
                    ColumnHeaders = matrixIdToInfo.Select(x => new SampleTableData.Header
                        {
                            HeaderName = !string.IsNullOrEmpty(x.Value.GetContainerMatrixInfo(zContainerNum).Units)
                                             ? x.Value.GetContainerMatrixInfo(zContainerNum).Name +
                                               Environment.NewLine +
                                               string.Format("({0})", x.Value.GetContainerMatrixInfo(zContainerNum).Units)
                                             : x.Value.GetContainerMatrixInfo(zContainerNum).Name,
                            ColourScales = x.Value.MatrixSetting.ReportContents.ColourScales,
                            FormatAsText = x.Value.Type == assayMatrixType.FreeText,

                        })
                        .ToList(),
                    IncludeSampleNumberColumn =
                        mtaTable.IncludeSampleNumbers && mtaTable.IncludeSampleNumbersSpecified,
                    IncludeSampleIcons = !(mtaTable.IncludeSampleIconsSpecified && mtaTable.IncludeSampleIcons == false),
                    RepOrientation = mtaTable.RepOrientationSpecified ? mtaTable.RepOrientation.ToString() : string.Empty
                };
            ApplyThumbPlotSettings(table, mtaTable);
            // Naming a filter column makes filtering default to on; that default is written back
            // into the definition object. Column numbers in the definition are 1-based, so
            // FilterRowsByColumn 3 becomes index 2.
            if (mtaTable.FilterRowsByColumnSpecified)
            {
                if (!mtaTable.FilterSpecified)
                {
                    mtaTable.Filter = true;
                }
                if (mtaTable.Filter)
                {
                    table.FilterRowsByColumnIndex = mtaTable.FilterRowsByColumn - 1;
                    table.FilterRows = mtaTable.FilterRows;
                }
            }
            // Ordering follows the same pattern as filtering. It is descending only when a
            // sequence is specified and equals Desc; otherwise it stays ascending.
            if (mtaTable.OrderByColumnSpecified)
            {
                if (!mtaTable.OrderSpecified)
                {
                    mtaTable.Order = true;
                }
                if (mtaTable.Order)
                {
                    table.OrderByColumnIndex = mtaTable.OrderByColumn - 1;
                    if (mtaTable.OrderBySequenceSpecified && mtaTable.OrderBySequence == MatrixTransformAnalysisReportSampleTableOrderBySequence.Desc)
                    {
                        table.OrderByDescending = true;
                    }
                }
            }
            else if (_isRack && mtaTable.IncludeSampleNumbersSpecified && mtaTable.IncludeSampleNumbers)
            {
                // Rack tables with sample numbers but no explicit order column fall back to
                // ordering by the sample number column. A lookup result of -1 means that column
                // was not found, and then no order is set.
                int columnIndexByName = SampleTableDataHelper.GetColumnIndexByName(table, table.SampleNumberColumnName);
                if (columnIndexByName != -1)
                {
                    table.OrderByColumnIndex = columnIndexByName;
                }
            }
            // A row limit defaults to on once LimitRows is specified, and that default is also
            // written back into the definition.
            if (mtaTable.LimitRowsSpecified)
            {
                if (!mtaTable.LimitSpecified)
                {
                    mtaTable.Limit = true;
                }
                if (mtaTable.Limit)
                {
                    table.LimitRows = mtaTable.LimitRows;
                }
            }
            // The positions column name is cleared only when IncludePositions is both specified
            // and false.
            if (mtaTable.IncludePositionsSpecified && !mtaTable.IncludePositions)
            {
                table.PositionsColumnName = string.Empty;
            }
            var typeIds = mtaTable.Types.ResolveSampleTypes(_layout).ToList();
            // The evaluator provider is cleared and a fresh evaluator for variable "x" is created
            // before any cell is formatted, so nothing from an earlier table remains.
            _evaluatorProvider.Clear();
            CreateEvaluator(zContainerNum, 0, new List<string> { "x" });
            // Unused wells are never given rows. The loop stops at once when the lowest group
            // number is 0, so such a type adds no rows.
            foreach (var typeId in typeIds.Where(x => x != LayoutDetails.UnusedType).ToList())
            {
                var container = _layout.GetCorrespondingContainer(zContainerNum);
                var startGroup = container.LowestGroupNum(typeId);
                var endGroup = container.HighestGroupNum(typeId);
                var containerIndex = _layout.GetContainerIndexByPlateIndex(zContainerNum);
                // it is important not to skip number of a sample group (if only sample # 1 and 3 are present there, sample # 2 must be printed with it's default color and shape, so we have to iterate through "void" groups)
                for (var sampleNum = startGroup; sampleNum <= endGroup && sampleNum != 0; sampleNum++)
                {
                    // A group key is built from type and number alone, so colour, positions and
                    // name can be looked up even for numbers with no wells.
                    var group = new SampleInfo(typeId, sampleNum, null);
                    var colour = _layout.GetSampleColor(group);
                    // Displayed position numbers are 1-based: layout position 0 is shown as "1".
                    var row = new SampleTableData.Row(matrixIdToInfo.Count)
                        {
                            Color = colour,
                            PositionsNumbers = _layout.Positions(containerIndex, group).Select(x => (x + 1).ToString()).ToList(),
                            SampleName = GetSampleName(group, zContainerNum),
                            Positions = _layout.PositionIds(containerIndex, group).ToList(),
                        };
                    var columnNum = 0;
                    var addRow = true;
                    foreach (var kvpMatrixInfo in matrixIdToInfo)
                    {
                        // A null cell from any column drops the whole row, so a row is only added
                        // when every column could be formatted.
                        var cell = FormatCell(group, pmc, zContainerNum, kvpMatrixInfo, mtaTable.XYData);
                        if (cell == null)
                        {
                            addRow = false;
                            break;
                        }
                        row.Cells[columnNum] = cell;
                        // The row background comes from the first cell that supplies one; later
                        // cells cannot override it.
                        if (string.IsNullOrWhiteSpace(row.BackgroundColor) && !string.IsNullOrWhiteSpace(cell.RowBackgroundColor))
                        {
                            row.BackgroundColor = cell.RowBackgroundColor;
                        }
                        columnNum++;
                    }
                    if (!addRow)
                    {
                        continue;
                    }
                    table.Rows.Add(row);
                }
            }
            // Conditional formatting gets matrix infos and report content gets matrix ids, both in
            // the same column order as the headers.
            table = AddConditionalFormatting(table, matrixIdToInfo.Select(x => x.Value).ToList());
            table = AddTransformReportContent(table, matrixIdToInfo.Select(x => x.Key).ToList(), zContainerNum);
            return table;
        }

        /// <summary>
        /// Adds extra columns from transform report items for this plate. The list is reset first,
        /// so an earlier call leaves nothing behind. Items are skipped unless included in the
        /// report and their transform's first output matrix is one of the table's columns.
        /// </summary>
        private SampleTableData AddTransformReportContent(SampleTableData sampleTableData, List<string> matrixIds, int zContainerNum)
        {
            sampleTableData.TransformReportContents = new List<TransformReportContent>();
            var sampleTableColumns = _reportContents?.OfType<SampleTableColumn>().Where(x => x.PlateIndex == zContainerNum).ToList();
            if (sampleTableColumns == null || !sampleTableColumns.Any())
            {
                return sampleTableData;
            }
            var idxIncludeReportContent = IncludedReportContent();
            // we must add report content to sampletable in the same order as matrices themselves, or else there will be an index mismatch while rendering.
            var matrixIdsClone = matrixIds.Select(x => x).ToList();
            foreach (var sampleTableColumn in sampleTableColumns)
            {
                // TransformNumber is 1-based: transform 1 is element 0. A number outside the array
                // range throws.
                var transform = _config.Transforms.Transform[sampleTableColumn.TransformNumber - 1];
                var reportContent = transform.ReportContent?.Item?.FirstOrDefault(x => x.Id == sampleTableColumn.ID);
                if (reportContent == null)
                {
                    throw new ArgumentException(string.Format("Cannot find Report Content item in transform #{0}", sampleTableColumn.TransformNumber));
                }
                if (!idxIncludeReportContent.ContainsKey(sampleTableColumn.TransformNumber) ||
                    !idxIncludeReportContent[sampleTableColumn.TransformNumber].Where(x => x == reportContent.Id).Any() ||
                    !matrixIds.Contains(transform.Matrices.Output.First().Id))
                {
                    continue;
                }
                int index = 0;
                // Left uses the clone's current count, the index just past the last column. Right
                // uses the output matrix's index plus one. Any other position adds no column.
                switch (reportContent.SampleTableColumnPosition)
                {
                    case MatrixTransformAnalysisTransformsTransformReportContentItemSampleTableColumnPosition.Left:
                        index = matrixIdsClone.Count;
                        break;
                    case MatrixTransformAnalysisTransformsTransformReportContentItemSampleTableColumnPosition.Right:
                        index = matrixIdsClone.IndexOf(transform.Matrices.Output.First().Id) + 1;
                        break;
                    default:
                        continue;
                }
                matrixIdsClone = AddItem(matrixIdsClone, reportContent.Id, index);
                sampleTableData.TransformReportContents.Add(
                    new TransformReportContent
                        {
                            Title = reportContent.Name,
                            Position = reportContent.SampleTableColumnPosition,
                            Data = ReorderReportContent(sampleTableColumn.Values, sampleTableData, zContainerNum),
                            AfterColumnIndex = index,
                        });
            }
            return sampleTableData;
        }

        /// <summary>
        /// Positions beyond the end append instead of throwing. A position equal to the count
        /// inserts at the end, which gives the same result.
        /// </summary>
        private static List<T> AddItem<T>(IEnumerable<T> source, T item, int position)
        {
            var list = source.ToList();
            if (position > list.Count)
            {
                list.Add(item);
            }
            else
            {
                list.Insert(position, item);
            }
            return list;
        }

        /// <summary>
        /// Maps each 1-based transform number to the report-content item ids that are included.
        /// Once any TransformContent report item exists, every transform gets an entry, even an
        /// empty one; with none, the map is empty.
        /// </summary>
        private Dictionary<int, List<string>> IncludedReportContent()
        {
            var items = _config.Report.Items.OfType<MatrixTransformAnalysisReportTransformContent>().ToList();
            if (!items.Any())
            {
                return new Dictionary<int, List<string>>();
            }
            var includes = new Dictionary<int, List<string>>();
            foreach (var reportItem in items)
            {
                for (var transformIndex = 0; transformIndex < _config.Transforms.Transform.Length; transformIndex++)
                {
                    var transform = _config.Transforms.Transform[transformIndex];
                    if (!includes.ContainsKey(transformIndex + 1))
                    {
                        includes.Add(transformIndex + 1, new List<string>());
                    }
                    var reportContent = transform.ReportContent;
                    if (reportContent?.Item == null)
                    {
                        continue;
                    }
                    foreach (var item in reportContent.Item)
                    {
                        // An item counts only if this report item has a content entry for its id
                        // and both that entry and the report item are included. If several report
                        // items include it, the id is added more than once.
                        var content = reportItem.Content?.FirstOrDefault(x => x.ItemId == item.Id);
                        if (content != null && content.Include && reportItem.Include)
                        {
                            includes[transformIndex + 1].Add(item.Id);
                        }
                    }
                }
            }
            return includes;
        }
    }
}
