using Aspose.Cells.Charts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using XmlToExcel.ObjectModel;

namespace XmlToExcel.ElementProcessors {
    /// <summary>
    /// Implements logic to export scatter/xy charts objects to Excel file format.
    /// </summary>
    internal class ScatterXYChartElementProcessor : ChartElementProcessor {

        //custom xml elements.
        protected const string FITLINE = "FitLine";
        protected const string AXIS = "Axis";
        protected const string TYPE = "Type";
        protected const string MIN = "Min";
        protected const string MAX = "Max";
        protected const string DATA = "Data";
        protected const string SERIES = "Series";
        protected const string NAME = "Name";
        protected const string POINT = "Point";
        protected const string X = "X";
        protected const string Y = "Y";
        protected const string Z = "Z";
        protected const string ORIENTATION = "Orientation";
        protected const string HIDDEN = "Hidden";
        protected const string APPEARANCE = "Appearance";
        protected const string MARKER = "Marker";
        protected const string MARKERSIZE = "MarkerSize";
        protected const string MarkerColour = "MarkerColour";
        protected const string LINESHOW = "LineShow";
        protected const string LINECOLOUR = "LineColour";
        protected const string LINEWIDTH = "LineWidth";
        protected const string LINEDASHTYPE = "LineDashType";

        /// <summary>
        /// Reads data from the given XML node and use it to populate an object model 
        /// instance that represents a scatter xy chart element.
        /// </summary>
        /// <param name="xmlNode">An object that contains data from a scatter xy chart XML element.</param>
        /// <returns>An <see cref="ObjectModel.ElementInfo"/> type instance that contains metadata 
        /// corresponding to the given scatter/xy chart element.</returns>
        internal override ElementInfo GetElementFromXmlNode(XmlNode xmlNode) {
            
            // The Id and Type attributes are required. A missing attribute makes the indexer
            // return null, so reading .Value throws. An unknown Type name makes Enum.Parse throw,
            // and that match is case-sensitive.
            HelperUtilities.ValidateNotNull(xmlNode, "xmlNode");
            
            //initialize object model.
            ScatterXYChartInfo chartInfo = new ScatterXYChartInfo(
                xmlNode.Attributes[ID].Value,
                (ObjectModel.ChartType)Enum.Parse(typeof(ObjectModel.ChartType), xmlNode.Attributes[TYPE].Value)
            );
            //read shared properties.
            this.ReadSharedElementProperties(xmlNode, chartInfo);
            this.ReadSharedChartProperties(xmlNode, chartInfo);

            //read fit line.
            XmlNode fitLine = xmlNode.SelectSingleNode(FITLINE);
            // FitLine is optional. When it is absent, FitLineType is left untouched, and that
            // choice later picks the chart type.
            if (fitLine != null) chartInfo.FitLineType = (ChartFitLineType)Enum.Parse(typeof(ChartFitLineType), fitLine.Attributes[TYPE].Value);

            //read axis details.
            XmlNodeList axisNodeList = xmlNode.SelectNodes(AXIS);
            //add x, y axis.
            foreach(XmlNode axis in axisNodeList) {
                ChartAxis chartAxis = new ChartAxis();
                // The order of Axis elements matters. ChartAxes[0] is later used as the x axis and
                // ChartAxes[1] as the y axis, so fewer than two axes throws when the tables and
                // axes are written.
                chartAxis.AxisSide = (ChartAxisSide)Enum.Parse(typeof(ChartAxisSide), axis.Attributes[ID].Value);
                chartAxis.Title = axis.Attributes[TITLE].Value;
                chartAxis.ChartAxisType = (ChartAxisType)Enum.Parse(typeof(ChartAxisType), axis.Attributes[TYPE].Value);
                //add min/max values.
                if (axis.Attributes[MIN] != null) chartAxis.Min = HelperUtilities.TryParseNumericValue(axis.Attributes[MIN].Value).Value;
                if (axis.Attributes[MAX] != null) chartAxis.Max = HelperUtilities.TryParseNumericValue(axis.Attributes[MAX].Value).Value;
                //adjust axis min/max values.
                this.AdjustChartAxisBoundary(chartAxis);
                //update output model.
                chartInfo.ChartAxes.Add(chartAxis);
            }

            //read series.
            XmlNodeList seriesNodeList = xmlNode.SelectNodes(DATA + "/" + SERIES);
            //process series.
            foreach(XmlNode seriesNode in seriesNodeList) {
                //initial chartseries instance.
                ChartSeries chartSeries = new ChartSeries();
                //type.
                chartSeries.SeriesType = (ChartSeriesType)Enum.Parse(typeof(ChartSeriesType), seriesNode.Attributes[TYPE].Value);
                //set default values for display.
                SetSeriesDefaultValues(chartSeries);
                //series name.
                if (seriesNode.Attributes[NAME] != null) chartSeries.Name = seriesNode.Attributes[NAME].Value;
                //orientation.
                if (seriesNode.Attributes[ORIENTATION, EXCELNAMESPACEURI] != null) chartSeries.Orientation = (ChartSeriesOrientation)Enum.Parse(typeof(ChartSeriesOrientation), seriesNode.Attributes[ORIENTATION, EXCELNAMESPACEURI].Value);
                //floating.
                if (seriesNode.Attributes[FLOAT, EXCELNAMESPACEURI] != null) chartSeries.IsFloated = bool.Parse(seriesNode.Attributes[FLOAT, EXCELNAMESPACEURI].Value);
                //hidden.
                if (seriesNode.Attributes[HIDDEN, EXCELNAMESPACEURI] != null) chartSeries.IsHidden = bool.Parse(seriesNode.Attributes[HIDDEN, EXCELNAMESPACEURI].Value);
                //series points.
                foreach(XmlNode pointNode in seriesNode.SelectNodes(POINT)) {
                    // Series Type, Name, Orientation, Float and Hidden are read before points.
                    // Hidden is read after SetSeriesDefaultValues, so an explicit Hidden value
                    // overrides the hidden default of a FitLine series. Each point needs numeric X
                    // and Y, or .Value throws.
                    ChartSeriesPoint point = new ChartSeriesPoint();
                    point.X = HelperUtilities.TryParseNumericValue(pointNode.Attributes[X].Value).Value;
                    point.Y = HelperUtilities.TryParseNumericValue(pointNode.Attributes[Y].Value).Value;
                    //add point to series.
                    chartSeries.SeriesPoints.Add(point);
                }
                //appearance.
                XmlNode appearanceNode = seriesNode.SelectSingleNode(APPEARANCE);
                // Appearance is applied after the type defaults, so each attribute given overrides
                // its default and each missing one keeps it. MarkerSize goes through uint.Parse,
                // so a negative value throws. LineWidth goes through double.Parse, which uses the
                // current culture.
                if (appearanceNode != null) {
                    if (appearanceNode.Attributes[MARKER] != null) chartSeries.Appearance.Marker = (ChartSeriesAppearanceMarker)Enum.Parse(typeof(ChartSeriesAppearanceMarker), appearanceNode.Attributes[MARKER].Value);
                    if (appearanceNode.Attributes[MARKERSIZE] != null) chartSeries.Appearance.MarkerSize = uint.Parse(appearanceNode.Attributes[MARKERSIZE].Value);
                    if (appearanceNode.Attributes[MarkerColour] != null) chartSeries.Appearance.MarkerColour = appearanceNode.Attributes[MarkerColour].Value;
                    if (appearanceNode.Attributes[LINESHOW] != null) chartSeries.Appearance.LineShow = bool.Parse(appearanceNode.Attributes[LINESHOW].Value);
                    if (appearanceNode.Attributes[LINECOLOUR] != null) chartSeries.Appearance.LineColour = appearanceNode.Attributes[LINECOLOUR].Value;
                    if (appearanceNode.Attributes[LINEWIDTH] != null) chartSeries.Appearance.LineWidth = double.Parse(appearanceNode.Attributes[LINEWIDTH].Value);
                    if (appearanceNode.Attributes[LINEDASHTYPE] != null) chartSeries.Appearance.LineType = (ChartSeriesLineType)Enum.Parse(typeof(ChartSeriesLineType), appearanceNode.Attributes[LINEDASHTYPE].Value);
                }
                //update objectmodel.
                chartInfo.ChartSeries.Add(chartSeries);
            }

            return chartInfo;

        }

        private void AdjustChartAxisBoundary(ChartAxis axis) {
        }

        /// <summary>
        /// Only the InputPoints, FitLine and General types get defaults; any other type keeps
        /// whatever ChartSeries starts with. Because a FitLine series is hidden, its table goes to
        /// the hidden column area instead of beside the chart.
        /// </summary>
        private void SetSeriesDefaultValues(ChartSeries series) {
            if (series.SeriesType == ChartSeriesType.InputPoints) {
                series.Appearance.Marker = ChartSeriesAppearanceMarker.Circle;
                series.Appearance.MarkerSize = 5;
                series.Appearance.MarkerColour = "Red";
                series.Appearance.LineShow = false;
                series.Appearance.LineType = ChartSeriesLineType.None;
            } else if (series.SeriesType == ChartSeriesType.FitLine) {
                series.Appearance.LineShow = true;
                series.Appearance.LineColour = "Black";
                series.Appearance.LineWidth = 2.25;
                series.Appearance.LineType = ChartSeriesLineType.Solid;
                //fit line is only visible in chart generated and should not be displayed in table.
                series.IsHidden = true;
            } else if (series.SeriesType == ChartSeriesType.General) {
                series.Appearance.Marker = ChartSeriesAppearanceMarker.Circle;
                series.Appearance.MarkerSize = 5;
                series.Appearance.MarkerColour = "Red";
                series.Appearance.LineShow = true;
                series.Appearance.LineColour = "Black";
                series.Appearance.LineWidth = 2.25;
                series.Appearance.LineType = ChartSeriesLineType.Solid;
            }
        }

        /// <summary>
        /// Reads data from the given object model instance and use it to generate a scatter xy chart element.
        /// </summary>
        /// <param name="worksheet">An object providing underlying object model for excel.</param>
        /// <param name="exportContext">An object providing metadata for the export operation.</param>
        /// <param name="elementInfo">An object that contains metadata corresponding to a scatter xy chart element.</param>
        internal override void GenerateOutputElement(Aspose.Cells.Worksheet worksheet, ExportContext exportContext, ElementInfo elementInfo) {
            
            //validate parameters.
            HelperUtilities.ValidateNotNull(worksheet, "worksheet");
            HelperUtilities.ValidateNotNull(exportContext, "exportContext");
            HelperUtilities.ValidateNotNull(elementInfo, "elementInfo");
            
            ScatterXYChartInfo chartInfo = (ScatterXYChartInfo)elementInfo;
            //update exportContext.
            SetContextMetaData(chartInfo, exportContext);
            //add chart to worksheet.
            Aspose.Cells.Charts.ChartType chartType = (chartInfo.FitLineType == ChartFitLineType.None ? Aspose.Cells.Charts.ChartType.ScatterConnectedByCurvesWithDataMarker : Aspose.Cells.Charts.ChartType.Scatter);
            // The chart is anchored at ChartBaseRow and LastElementEndColumn and spans Height rows
            // by Width columns. Without a fit line, points are joined by curves with markers. With
            // a fit line, the chart is a plain scatter, and only the fit line series is switched
            // to a curve type further down.
            int chartIndex = worksheet.Charts.Add(
                chartType,
                exportContext.ChartBaseRow, exportContext.LastElementEndColumn,
                exportContext.ChartBaseRow + chartInfo.Height, exportContext.LastElementEndColumn + chartInfo.Width
            );
            Chart chart = worksheet.Charts[chartIndex];
            // This is false so that series whose data sits in hidden cells are still plotted.
            chart.PlotVisibleCells = false;
            chart.Title.Text = chartInfo.Title;
            // Each series table must be written before its chart series is added, because
            // CreateSeriesTable fills the SeriesBoundary that the chart series reads its X and Y
            // ranges from.
            chart.Name = chartInfo.Id;
            //process each chart series.
            foreach(ChartSeries chartSeries in chartInfo.ChartSeries) {
                //create table containing series data.
                this.CreateSeriesTable(worksheet, exportContext, chartInfo, chartSeries);
                //add chart series.
                int ichartseries = chart.NSeries.Add(chartSeries.SeriesBoundary.SeriesYRange, chartSeries.Orientation == ChartSeriesOrientation.Vertical);
                //get chart series.
                Series series = chart.NSeries[ichartseries];
                //assign xvalues
                series.XValues = chartSeries.SeriesBoundary.SeriesXRange;
                series.Name = chartSeries.Name;
                //set series type.
                if (chartSeries.SeriesType == ChartSeriesType.FitLine) {
                    series.Type = Aspose.Cells.Charts.ChartType.ScatterConnectedByCurvesWithoutDataMarker;
                }
                //set line parameters.
                if (chartSeries.Appearance.LineType != ChartSeriesLineType.None) {
                    // Line types are mapped to Aspose LineType by name, so every
                    // ChartSeriesLineType name other than None must exist there, or Parse throws.
                    series.Border.Style = (Aspose.Cells.Drawing.LineType)Enum.Parse(typeof(Aspose.Cells.Drawing.LineType), chartSeries.Appearance.LineType.ToString());
                }
                //set marker parameters.
                series.MarkerStyle = (ChartMarkerType)Enum.Parse(typeof(ChartMarkerType), chartSeries.Appearance.Marker.ToString());
                // MarkerStyle was mapped by name just above, None included. Size and colour are
                // only applied when a marker is drawn. Both the background and the foreground take
                // the same colour.
                if (chartSeries.Appearance.Marker != ChartSeriesAppearanceMarker.None) {
                    series.MarkerSize = (int)chartSeries.Appearance.MarkerSize;
                    series.MarkerBackgroundColor = HelperUtilities.GetColourFromString(chartSeries.Appearance.MarkerColour);
                    series.MarkerForegroundColor = HelperUtilities.GetColourFromString(chartSeries.Appearance.MarkerColour);
                }
                // Line visibility is set for every series, so InputPoints, whose default is no
                // line, stays unjoined even on a chart type that connects points.
                series.Line.IsVisible = chartSeries.Appearance.LineShow;
                if (chartSeries.Appearance.LineShow) {
                    series.Line.WeightPt = chartSeries.Appearance.LineWidth;
                    series.Line.Color = HelperUtilities.GetColourFromString(chartSeries.Appearance.LineColour);
                }
            }//end for.

            this.ConfigureChartLegend(chart, chartInfo);
            //format chart axes.
            this.ConfigureChartAxes(chart, chartInfo, exportContext);

            //update exportContext for elements after this element.
            exportContext.CurrentCellRow = exportContext.MaxCurrentCellRow;
            // CurrentCellRow moves to the lowest row any series table used. The next element
            // starts one spacer column past the chart's widest extent.
            exportContext.LastElementEndColumn += HelperUtilities.GetMaxColumnForChart(chartInfo) + 1;
            exportContext.CurrentCellColumn = exportContext.LastElementEndColumn;
            //update chart base row.
            int currentRowCount = exportContext.CurrentCellRow - exportContext.LastElementStartRow;
            // CurrentElementSetHeight only grows, so it holds the tallest element placed since
            // LastElementStartRow was last set.
            if (currentRowCount > exportContext.CurrentElementSetHeight) exportContext.CurrentElementSetHeight = currentRowCount;
        }

        /// <summary>
        /// Set the metadata corresponding to the current element for the export operation.
        /// </summary>
        /// <param name="chartInfo">An object that contains metadata for an xy chart element.</param>
        /// <param name="exportContext">An object that provides the metadata corresponding to the current element for the export operation.</param>
        private void SetContextMetaData(ScatterXYChartInfo chartInfo, ExportContext exportContext) {
            //update export context.
            exportContext.ChartBaseRow = exportContext.CurrentCellRow;
            exportContext.CurrentCellColumn = exportContext.LastElementEndColumn;
            exportContext.LastElementStartRow = exportContext.CurrentCellRow;
            exportContext.MaxCurrentCellRow = exportContext.CurrentCellRow + chartInfo.Height;
            // This is the height of the area beside the chart that the first non-floated series
            // must clear. It starts at the chart height and grows for each leading visible floated
            // series. Hidden series are skipped, and the loop stops at the first visible series
            // that is not floated. For example, with Height 15 and a first floated vertical series
            // of 20 points (a header plus 20 rows = 21), the height becomes 21.
            int series0Height = chartInfo.Height;
            for (int index = 0; index < chartInfo.ChartSeries.Count; index++) {
                ChartSeries currentSeries = ((List<ChartSeries>)chartInfo.ChartSeries)[index];
                if (currentSeries.IsHidden) continue;
                if (!currentSeries.IsFloated) break;
                int seriesHeight; 
                if (currentSeries.Orientation == ChartSeriesOrientation.Horizontal) seriesHeight = 2; else seriesHeight = currentSeries.SeriesPoints.Count + 1;
                if (seriesHeight > series0Height) series0Height = seriesHeight;
            }
            // The chart itself is seeded as the last visible object at column offset 0. This way
            // the first floated series lands to the right of the chart and the first non-floated
            // series lands below it.
            exportContext.LastVisibleObjectBaseRow = exportContext.CurrentCellRow;
            exportContext.LastVisibleChartObjectBaseColumn = 0;
            exportContext.LastVisibleChartObjectWidth = chartInfo.Width;
            exportContext.LastVisibleChartObjectHeight = series0Height;
        }

        /// <summary>
        /// Create a table with the output series data.
        /// </summary>
        /// <param name="worksheet">An object providing underlying object model for excel.</param>
        /// <param name="exportContext">An object providing metadata for the export operation.</param>
        /// <param name="chartInfo">An object that contains the scatter xy chart metadata.</param>
        /// <param name="series">An object that contains the chart series metadata.</param>
        private void CreateSeriesTable(Aspose.Cells.Worksheet worksheet, ExportContext exportContext, ScatterXYChartInfo chartInfo, ChartSeries series) {
            //always the first start point.
            exportContext.CurrentCellColumn = exportContext.LastElementEndColumn;
            //element arrangement.
            if (series.IsFloated) {
                //move down and right and print next float series.
                exportContext.CurrentCellRow = exportContext.LastVisibleObjectBaseRow;
                // A floated table sits one column to the right of the last visible object, on the
                // same base row. With the seeded values, LastElementEndColumn 3, offset 0 and
                // Width 8 give column 12.
                exportContext.CurrentCellColumn = exportContext.LastElementEndColumn + exportContext.LastVisibleChartObjectBaseColumn + exportContext.LastVisibleChartObjectWidth + 1;
            } else {
                //move down and print next global series table.
                exportContext.CurrentCellRow = exportContext.LastVisibleObjectBaseRow + exportContext.LastVisibleChartObjectHeight + 1;
                exportContext.CurrentCellColumn = exportContext.LastElementEndColumn;
            }
            //check if series is visible.
            if (!series.IsHidden) {
                // Hidden tables never update these values, so the next visible table is placed
                // relative to the last visible one.
                exportContext.LastVisibleObjectBaseRow = exportContext.CurrentCellRow;
                exportContext.LastVisibleChartObjectBaseColumn = exportContext.CurrentCellColumn - exportContext.LastElementEndColumn;
                if (series.Orientation == ChartSeriesOrientation.Horizontal) {
                    // A horizontal table is one header column plus one column per point, across
                    // two rows (X and Y).
                    exportContext.LastVisibleChartObjectWidth = series.SeriesPoints.Count + 1;
                    exportContext.LastVisibleChartObjectHeight = 2;
                } else {
                    exportContext.LastVisibleChartObjectWidth = 2;
                    exportContext.LastVisibleChartObjectHeight = series.SeriesPoints.Count + 1;
                }
            }

            // The first call yields the header cells and the second the first data cells. Each
            // call advances the location by one step along the table's direction.
            SeriesContext seriesContext = new SeriesContext();
            //output series header.
            this.SetNextCellLocation(chartInfo, series, exportContext, seriesContext);
            Aspose.Cells.Cell currentCell = worksheet.Cells[seriesContext.CurrentSeriesXRow, seriesContext.CurrentSeriesXColumn];
            this.SetCellContent(currentCell, chartInfo.ChartAxes[0].Title);
            //style.
            this.SetCellFormatting(currentCell, true, series.Orientation, !series.IsHidden);
            currentCell = worksheet.Cells[seriesContext.CurrentSeriesYRow, seriesContext.CurrentSeriesYColumn];
            this.SetCellContent(currentCell, chartInfo.ChartAxes[1].Title);
            //apply style.
            this.SetCellFormatting(currentCell, true, series.Orientation, !series.IsHidden);
            //output series values.
            this.SetNextCellLocation(chartInfo, series, exportContext, seriesContext);
            // The start of the series is the first data cell, not the header.
            series.SeriesBoundary.SeriesXStartCellColumn = seriesContext.CurrentSeriesXColumn;
            series.SeriesBoundary.SeriesXStartCellRow = seriesContext.CurrentSeriesXRow;
            series.SeriesBoundary.SeriesYStartCellColumn = seriesContext.CurrentSeriesYColumn;
            series.SeriesBoundary.SeriesYStartCellRow = seriesContext.CurrentSeriesYRow;
            foreach(ChartSeriesPoint point in series.SeriesPoints) {
                currentCell = worksheet.Cells[seriesContext.CurrentSeriesXRow, seriesContext.CurrentSeriesXColumn];
                this.SetCellContent(currentCell, point.X.ToString());
                //apply style.
                this.SetCellFormatting(currentCell, false, series.Orientation, !series.IsHidden);
                
                currentCell = worksheet.Cells[seriesContext.CurrentSeriesYRow, seriesContext.CurrentSeriesYColumn];
                this.SetCellContent(currentCell, point.Y.ToString());
                this.SetCellFormatting(currentCell, false, series.Orientation, !series.IsHidden);

                //update row/column counters.
                if (!object.ReferenceEquals(point, series.SeriesPoints[series.SeriesPoints.Count - 1]))
                    this.SetNextCellLocation(chartInfo, series, exportContext, seriesContext);
            }
            // The location is not advanced after the last point, so the end is the last point's
            // cell. With no points, the end equals the start: an empty cell just past the header.
            series.SeriesBoundary.SeriesXEndCellColumn = seriesContext.CurrentSeriesXColumn;
            series.SeriesBoundary.SeriesXEndCellRow = seriesContext.CurrentSeriesXRow;
            series.SeriesBoundary.SeriesYEndCellColumn = seriesContext.CurrentSeriesYColumn;
            series.SeriesBoundary.SeriesYEndCellRow = seriesContext.CurrentSeriesYRow;
            
            //apply cell borders to end cell.
            TableColumnInfo columnInfo;
            // Only visible tables get a closing border on their last cell: bottom for vertical,
            // right for horizontal.
            if (!series.IsHidden) {
                if (series.Orientation == ChartSeriesOrientation.Vertical) {
                    columnInfo = new TableColumnInfo();
                    columnInfo.BorderType = Aspose.Cells.BorderType.BottomBorder;
                    this.SetCellBorder(worksheet.Cells[series.SeriesBoundary.SeriesXEndCellRow, series.SeriesBoundary.SeriesXEndCellColumn], columnInfo);
                    this.SetCellBorder(worksheet.Cells[series.SeriesBoundary.SeriesYEndCellRow, series.SeriesBoundary.SeriesYEndCellColumn], columnInfo);
                } else {
                    columnInfo = new TableColumnInfo();
                    columnInfo.BorderType = Aspose.Cells.BorderType.RightBorder;
                    this.SetCellBorder(worksheet.Cells[series.SeriesBoundary.SeriesXEndCellRow, series.SeriesBoundary.SeriesXEndCellColumn], columnInfo);
                    this.SetCellBorder(worksheet.Cells[series.SeriesBoundary.SeriesYEndCellRow, series.SeriesBoundary.SeriesYEndCellColumn], columnInfo);
                }
            }

            //update exportcontext variables.
            if (series.IsHidden) exportContext.CurrentCellRowHidden += 1;
            // A horizontal table's two rows are added here. A vertical table already advanced
            // CurrentCellRow once per row inside SetNextCellLocation.
            if (series.Orientation == ChartSeriesOrientation.Horizontal) exportContext.CurrentCellRow += 2;
            // MaxCurrentCellRow only grows, and it later becomes the row where the next element
            // starts.
            if (exportContext.CurrentCellRow > exportContext.MaxCurrentCellRow) exportContext.MaxCurrentCellRow = exportContext.CurrentCellRow;
            if (series.IsHidden) {
                // Each hidden series uses its own pair of columns. The hidden row counter is
                // reset, so the next hidden series starts again at row 0 in the next pair.
                exportContext.HiddenColumnsCount += 2;
                if (exportContext.CurrentCellRowHidden > exportContext.MaxCurrentCellRowHidden) exportContext.MaxCurrentCellRowHidden = exportContext.CurrentCellRowHidden;
                exportContext.CurrentCellRowHidden = 0;
            }
        }

        /// <summary>
        /// Update the element/series's cell locations.
        /// </summary>
        /// <param name="chartInfo">An object that contains the scatter xy chart matadata.</param>
        /// <param name="series">An object that contains the chart series metadata.</param>
        /// <param name="exportContext">An object that provides the metadata corresponding to the current element for the export operation.</param>
        /// <param name="seriesContext">An object that holds the cell locations of the current series.</param>
        private void SetNextCellLocation(ScatterXYChartInfo chartInfo, ChartSeries series, ExportContext exportContext, SeriesContext seriesContext) {
            //start of one series.
            if (series.IsHidden) {
                // Hidden tables are always laid out vertically, whatever their Orientation. They
                // start at row 0, to the right of MaxCurrentCellColumn, past earlier hidden pairs.
                // For example, MaxCurrentCellColumn 20 and HiddenColumnsCount 2 give X in column
                // 23 and Y in column 24.
                seriesContext.CurrentSeriesXColumn = exportContext.MaxCurrentCellColumn + exportContext.HiddenColumnsCount + 1;
                seriesContext.CurrentSeriesYColumn = exportContext.MaxCurrentCellColumn + exportContext.HiddenColumnsCount + 2;
                seriesContext.CurrentSeriesXRow = exportContext.CurrentCellRowHidden;
                seriesContext.CurrentSeriesYRow = exportContext.CurrentCellRowHidden;
                exportContext.CurrentCellRowHidden += 1;
            } else if (series.Orientation == ChartSeriesOrientation.Horizontal) {
                // In a horizontal table, the X row sits directly above the Y row, and each point
                // takes the next column.
                seriesContext.CurrentSeriesXRow = exportContext.CurrentCellRow;
                seriesContext.CurrentSeriesYRow = exportContext.CurrentCellRow + 1;
                seriesContext.CurrentSeriesXColumn = exportContext.CurrentCellColumn;
                seriesContext.CurrentSeriesYColumn = exportContext.CurrentCellColumn;
                exportContext.CurrentCellColumn += 1;
            } else {
                seriesContext.CurrentSeriesXColumn = exportContext.CurrentCellColumn;
                seriesContext.CurrentSeriesYColumn = exportContext.CurrentCellColumn + 1;
                seriesContext.CurrentSeriesXRow = exportContext.CurrentCellRow;
                seriesContext.CurrentSeriesYRow = exportContext.CurrentCellRow;
                exportContext.CurrentCellRow += 1;
            }
        }

        /// <summary>
        /// Format chart legend using application specified requirements.
        /// </summary>
        /// <param name="chart">The chart whose legend is configured.</param>
        /// <param name="chartInfo">An object that contains the scatter xy chart metadata.</param>
        private void ConfigureChartLegend(Aspose.Cells.Charts.Chart chart, ScatterXYChartInfo chartInfo) {
            chart.ShowLegend = chartInfo.LegendShow;
            // The legend position is mapped to LegendPositionType by name, so an unmatched name
            // throws.
            chart.Legend.Position = (LegendPositionType)Enum.Parse(typeof(LegendPositionType), chartInfo.LegendPosition.ToString());
        }

        private void ConfigureChartAxes(Aspose.Cells.Charts.Chart chart, ScatterXYChartInfo chartInfo, ExportContext exportContext) {
            
            //category axis.
            ChartAxis xAxis = chartInfo.ChartAxes[0];
            // This can overwrite Min and Max on the axis objects in chartInfo itself, before they
            // are written to the chart.
            this.AdjustAxisMinMaxValues(xAxis, exportContext);
            //value axis.
            ChartAxis yAxis = chartInfo.ChartAxes[1];
            this.AdjustAxisMinMaxValues(yAxis, exportContext);

            //update chart axes.
            chart.CategoryAxis.Title.Text = xAxis.Title;
            chart.CategoryAxis.Title.Font.Color = System.Drawing.Color.Black;
            chart.CategoryAxis.Title.Font.IsBold = true;
            chart.CategoryAxis.Title.Font.Size = 10;
            chart.CategoryAxis.IsLogarithmic = xAxis.ChartAxisType == ChartAxisType.Log;
            if (xAxis.Min.HasValue) {
                chart.CategoryAxis.IsAutomaticMinValue = false;
                chart.CategoryAxis.MinValue = xAxis.Min.Value;
            }
            if (xAxis.Max.HasValue) {
                chart.CategoryAxis.IsAutomaticMaxValue = false;
                chart.CategoryAxis.MaxValue = xAxis.Max.Value;
            }

            chart.ValueAxis.Title.Text = yAxis.Title;
            chart.ValueAxis.Title.Font.Color = System.Drawing.Color.Black;
            chart.ValueAxis.Title.Font.IsBold = true;
            chart.ValueAxis.Title.Font.Size = 10;
            // Rotating the y axis title by 90 degrees makes it run along the vertical axis.
            chart.ValueAxis.Title.RotationAngle = 90;
            chart.ValueAxis.IsLogarithmic = yAxis.ChartAxisType == ChartAxisType.Log;
            if (yAxis.Min.HasValue) {
                chart.ValueAxis.IsAutomaticMinValue = false;
                chart.ValueAxis.MinValue = yAxis.Min;
            }
            if (yAxis.Max.HasValue) {
                chart.ValueAxis.IsAutomaticMaxValue = false;
                chart.ValueAxis.MaxValue = yAxis.Max;
            }
        }

        /// <summary>
        /// For excel 2003 xls format, logarithmic boundaries are incorrectly set by the library by default.
        /// </summary>
        /// <param name="axis">The chart axis whose boundaries are adjusted.</param>
        /// <param name="exportContext">An object providing metadata for the export operation.</param>
        public void AdjustAxisMinMaxValues(ChartAxis axis, ExportContext exportContext) {
            // Only the 97-2003 format is changed. Logarithmic bounds are widened outward to powers
            // of ten: Min 35 becomes 10 and Max 420 becomes 1000. A bound of 0 gives Log10 of −∞
            // and turns into 0, and a negative bound gives NaN.
            if (exportContext.FileSaveFormat != FileSaveFormat.Excel97To2003) return;
            if (axis.ChartAxisType == ChartAxisType.Log && axis.Min.HasValue) {
                axis.Min = Math.Pow(10, Math.Floor(Math.Log10(axis.Min.Value)));
            }
            if (axis.ChartAxisType == ChartAxisType.Log && axis.Max.HasValue) {
                axis.Max = Math.Pow(10, Math.Ceiling(Math.Log10(axis.Max.Value)));
            }
        }

        /// <summary>
        /// Apply cell style for the current cell.
        /// </summary>
        /// <param name="currentCell">An object that provides access to the current cell to which style is applied.</param>
        /// <param name="isHeader">A value specifying if the current cell needs to apply header formatting</param>
        /// <param name="orientation">The orientation of the series the cell belongs to.</param>
        /// <param name="isVisible">A value specifying if the cell belongs to a visible series table.</param>
        private void SetCellFormatting(Aspose.Cells.Cell currentCell, bool isHeader, ChartSeriesOrientation orientation, bool isVisible) {
            
            //retrieve and update style settings.
            Aspose.Cells.Style style = currentCell.GetStyle();
            // Headers wrap and are bold, and visible headers are boxed on all four sides.
            if (isHeader) {
                style.IsTextWrapped = true;
                style.Font.IsBold = true;
                if (isVisible) {
                    style.Borders[Aspose.Cells.BorderType.TopBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
                    style.Borders[Aspose.Cells.BorderType.BottomBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
                    style.Borders[Aspose.Cells.BorderType.RightBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
                    style.Borders[Aspose.Cells.BorderType.LeftBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
                }
            }
            // Data cells in a visible table get borders only along the table's sides. Cells in a
            // hidden table get no borders and the hidden-table font colour instead.
            if (isVisible) {
                if (orientation == ChartSeriesOrientation.Vertical) {
                    style.Borders[Aspose.Cells.BorderType.RightBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
                    style.Borders[Aspose.Cells.BorderType.LeftBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
                } else {
                    style.Borders[Aspose.Cells.BorderType.TopBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
                    style.Borders[Aspose.Cells.BorderType.BottomBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
                }
            } else {
                style.Font.Color = Constants.HIDDENTABLEFONTCOLOR;
            }
            //set style back to the cell.
            currentCell.SetStyle(style);
        }

        /// <summary>
        /// Enter the given text into the current worksheet cell specified by the given column and row numner.
        /// </summary>
        /// <param name="currentCell">An object that provides acess to the current cell to which value need to be entered.</param>
        /// <param name="cellValue">The value to be entered into the specified cell.</param>
        private void SetCellContent(Aspose.Cells.Cell currentCell, string cellValue) {
            // A null value leaves the cell untouched. Numeric text is stored as a number so the
            // chart ranges read numbers, and anything else is stored as text.
            if (cellValue != null) {
                double? numResult = HelperUtilities.TryParseNumericValue(cellValue);
                if (numResult.HasValue) currentCell.PutValue(numResult); else currentCell.PutValue(cellValue.ToString());
            }
        }

        /// <summary>
        /// Apply cell border for the current cell.
        /// </summary>
        /// <param name="cell">An object that provides access to the current cell to which border is applied.</param>
        /// <param name="columnInfo">An object that contains metadata for border settings.</param>
        private void SetCellBorder(Aspose.Cells.Cell cell, TableColumnInfo columnInfo) {
            
            //retrieve and update style settings.
            Aspose.Cells.Style style = cell.GetStyle();
            // Each requested border flag is applied independently, so flags can be combined.
            // Existing borders on the cell are kept.
            if (EnumExt.HasFlag(columnInfo.BorderType, Aspose.Cells.BorderType.TopBorder)) style.Borders[Aspose.Cells.BorderType.TopBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            if (EnumExt.HasFlag(columnInfo.BorderType, Aspose.Cells.BorderType.BottomBorder)) style.Borders[Aspose.Cells.BorderType.BottomBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            if (EnumExt.HasFlag(columnInfo.BorderType, Aspose.Cells.BorderType.LeftBorder)) style.Borders[Aspose.Cells.BorderType.LeftBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            if (EnumExt.HasFlag(columnInfo.BorderType, Aspose.Cells.BorderType.RightBorder)) style.Borders[Aspose.Cells.BorderType.RightBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            //set style settings back to the cell.
            cell.SetStyle(style);
        }

    }

}
