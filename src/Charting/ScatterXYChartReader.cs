/*
 * Reads a scatter XY chart element from XML into a ScatterXYChartInfo, then later draws it as an
 * Aspose.Cells chart on a worksheet. CreateElementInfo parses the chart's axes, series, points and
 * appearance. It applies defaults for each series type before reading explicit appearance
 * attributes, so the XML can override them. RenderElement reserves layout space through
 * SetChartObjectPosition, adds the chart, and writes each series through AddSeries before binding
 * its X and Y ranges; legend and axis settings come last. All placement flows through the shared
 * SheetLayoutState, whose row and column cursors are read and advanced here so the next element
 * starts beside this chart.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;
using Aspose.Cells;
using Aspose.Cells.Charts;
using Aspose.Cells.Drawing;
using XmlToExcel;
using XmlToExcel.ObjectModel;

namespace Charting
{
  /// <summary>
  /// Converter class to convert XML node for a scatter XY chart to <see cref="ScatterXYChartInfo"/> object
  /// </summary>
  internal partial class ScatterXYChartReader : ChartRenderer
  {

    #region Constant Strings

    /// <summary>
    /// FitLine element name as per schema
    /// </summary>
    protected const String FitLine = "FitLine";

    /// <summary>
    /// Axis element name as per schema
    /// </summary>
    protected const String Axis = "Axis";

    /// <summary>
    /// Type element name as per schema
    /// </summary>
    protected const String Type = "Type";

    /// <summary>
    /// Min element name as per schema
    /// </summary>
    protected const String Min = "Min";

    /// <summary>
    /// Max element name as per schema
    /// </summary>
    protected const String Max = "Max";

    /// <summary>
    /// Data element name as per schema
    /// </summary>
    protected const String Data = "Data";

    /// <summary>
    /// Series element name as per schema
    /// </summary>
    protected const String Series = "Series";

    /// <summary>
    /// Name element name as per schema
    /// </summary>
    protected const String Name = "Name";

    /// <summary>
    /// Point element name as per schema
    /// </summary>
    protected const String Point = "Point";

    /// <summary>
    /// X element name as per schema
    /// </summary>
    protected const String X = "X";

    /// <summary>
    /// Y element name as per schema
    /// </summary>
    protected const String Y = "Y";

    /// <summary>
    /// Z element name as per schema
    /// </summary>
    protected const String Z = "Z";

    /// <summary>
    /// Orientation element name as per schema
    /// </summary>
    protected const String Orientation = "Orientation";

    /// <summary>
    /// Hidden element name as per schema
    /// </summary>
    protected const String Hidden = "Hidden";

    /// <summary>
    /// Appearance element name as per schema
    /// </summary>
    protected const String Appearance = "Appearance";

    /// <summary>
    /// Marker element name as per schema
    /// </summary>
    protected const String Marker = "Marker";

    /// <summary>
    /// MarkerSize element name as per schema
    /// </summary>
    protected const String MarkerSize = "MarkerSize";

    /// <summary>
    /// MarkerColour element name as per schema
    /// </summary>
    protected const String MarkerColour = "MarkerColour";

    /// <summary>
    /// LineShow element name as per schema
    /// </summary>
    protected const String LineShow = "LineShow";

    /// <summary>
    /// LineColour element name as per schema
    /// </summary>
    protected const String LineColour = "LineColour";

    /// <summary>
    /// LineWidth element name as per schema
    /// </summary>
    protected const String LineWidth = "LineWidth";

    /// <summary>
    /// LineDashType element name as per schema
    /// </summary>
    protected const String LineDashType = "LineDashType";

    #endregion

    #region Public Methods

    /// <summary>
    ///  Converts xml node of scatter chart type to <see cref="ScatterXYChartInfo"/> object.
    /// </summary>
    /// <param name="scatterXYChartNode">xml node to be converted</param>
    /// <returns>returns an object of type <see cref="ScatterXYChartInfo"/></returns>
    internal override ElementInfo CreateElementInfo(XmlNode scatterXYChartNode)
    {
      HelperUtilities.ValidateNotNull(scatterXYChartNode, "scatterXYChartNode");

      // Name and Type attributes are required: a missing one makes .Value throw, and the
      // case-sensitive Enum.Parse throws on a Type name that ChartType does not have.
      var scatterXYChartInfo = new ScatterXYChartInfo(scatterXYChartNode.Attributes[NAME_ATTR_NAME].Value, (XmlToExcel.ObjectModel.ChartType)Enum.Parse(typeof(XmlToExcel.ObjectModel.ChartType), scatterXYChartNode.Attributes[TYPE_ATTR_NAME].Value));

      ReadCommonAttributes(scatterXYChartNode, scatterXYChartInfo);
      ReadChartAttributes(scatterXYChartNode, scatterXYChartInfo);

      // FitLine is optional; when it is absent, FitLineType keeps whatever value the info object
      // starts with, and RenderElement compares that with None to pick lines or curves.
      XmlNode fitLineNode = scatterXYChartNode.SelectSingleNode(FitLine);
      if (fitLineNode != null)
        scatterXYChartInfo.FitLineType = (ChartFitLineType)Enum.Parse(typeof(ChartFitLineType), fitLineNode.Attributes[TYPE_ATTR_NAME].Value);

      XmlNodeList axisNodeList = scatterXYChartNode.SelectNodes(Axis);

      // Axes are kept in document order; ConvertChartAxes takes the first as X and the second as
      // Y, so the XML needs at least two Axis elements.
      foreach (XmlNode axisNode in axisNodeList)
      {
        ChartAxis chartAxis = new ChartAxis();
        chartAxis.AxisSide = (ChartAxisSide)Enum.Parse(typeof(ChartAxisSide), axisNode.Attributes[NAME_ATTR_NAME].Value);
        chartAxis.Title = axisNode.Attributes[TITLE_ATTR_NAME].Value;
        chartAxis.ChartAxisType = (ChartAxisType)Enum.Parse(typeof(ChartAxisType), axisNode.Attributes[TYPE_ATTR_NAME].Value);
        // Min and Max are optional, but when present they must be numeric: TryParseNumericValue
        // returns a nullable, and .Value throws on a non-numeric string.
        if (axisNode.Attributes[Min] != null) chartAxis.Min = HelperUtilities.TryParseNumericValue(axisNode.Attributes[Min].Value).Value;
        if (axisNode.Attributes[Max] != null) chartAxis.Max = HelperUtilities.TryParseNumericValue(axisNode.Attributes[Max].Value).Value;
        // This check runs after Min and Max are set, because the log-axis rule depends on them.
        ValidateScatterXYAxes(chartAxis);
        scatterXYChartInfo.ChartAxes.Add(chartAxis);
      }

      // Series are read only from under a Data child, so Series elements placed directly under the
      // chart are ignored.
      XmlNodeList chartSeriesList = scatterXYChartNode.SelectNodes(String.Format("{0}/{1}", Data, Series));
      foreach (XmlNode chartSeriesNode in chartSeriesList)
      {
        ChartSeries chartSeries = new ChartSeries();
        // Type defaults are seeded as soon as the type is known and before the appearance
        // attributes are read, so any explicit Appearance attribute overrides them; likewise a
        // Hidden attribute overrides the IsHidden that the marker-only type sets.
        chartSeries.SeriesType = (ChartSeriesType)Enum.Parse(typeof(ChartSeriesType), chartSeriesNode.Attributes[TYPE_ATTR_NAME].Value);
        ValidateScatterXYChartSeries(chartSeries);

        if (chartSeriesNode.Attributes[Name] != null) chartSeries.Name = chartSeriesNode.Attributes[Name].Value;
        // The two-argument indexer looks the attribute up by local name with no namespace.
        if (chartSeriesNode.Attributes[Orientation, String.Empty] != null) chartSeries.Orientation = (ChartSeriesOrientation)Enum.Parse(typeof(ChartSeriesOrientation), chartSeriesNode.Attributes[Orientation, String.Empty].Value);
        if (chartSeriesNode.Attributes["IsFloated", String.Empty] != null) chartSeries.IsFloated = Boolean.Parse(chartSeriesNode.Attributes["IsFloated", String.Empty].Value);
        if (chartSeriesNode.Attributes[Hidden, String.Empty] != null) chartSeries.IsHidden = Boolean.Parse(chartSeriesNode.Attributes[Hidden, String.Empty].Value);

        // Every Point needs both X and Y as numeric strings; a missing attribute or a non-numeric
        // value throws and aborts the whole chart.
        foreach (XmlNode pointNode in chartSeriesNode.SelectNodes(String.Format("{0}", Point)))
        {
          ChartSeriesPoint chartSeriesPoint = new ChartSeriesPoint();
          chartSeriesPoint.X = HelperUtilities.TryParseNumericValue(pointNode.Attributes[X].Value).Value;
          chartSeriesPoint.Y = HelperUtilities.TryParseNumericValue(pointNode.Attributes[Y].Value).Value;
          chartSeries.SeriesPoints.Add(chartSeriesPoint);
        }

        // Each appearance attribute is read on its own; an absent one leaves the type default
        // seeded above.
        XmlNode appearanceNode = chartSeriesNode.SelectSingleNode(Appearance);
        if (appearanceNode != null)
        {
          if (appearanceNode.Attributes[Marker] != null) chartSeries.Appearance.Marker = (ChartSeriesAppearanceMarker)Enum.Parse(typeof(ChartSeriesAppearanceMarker), appearanceNode.Attributes[Marker].Value);
          // UInt32.Parse rejects negative marker sizes.
          if (appearanceNode.Attributes[MarkerSize] != null) chartSeries.Appearance.MarkerSize = UInt32.Parse(appearanceNode.Attributes[MarkerSize].Value);
          if (appearanceNode.Attributes[MarkerColour] != null) chartSeries.Appearance.MarkerColour = appearanceNode.Attributes[MarkerColour].Value;
          if (appearanceNode.Attributes[LineShow] != null) chartSeries.Appearance.LineShow = Boolean.Parse(appearanceNode.Attributes[LineShow].Value);
          if (appearanceNode.Attributes[LineColour] != null) chartSeries.Appearance.LineColour = appearanceNode.Attributes[LineColour].Value;
          // Invariant culture makes a value such as 1.5 parse the same under any machine locale.
          if (appearanceNode.Attributes[LineWidth] != null) chartSeries.Appearance.LineWidth = Double.Parse(appearanceNode.Attributes[LineWidth].Value, CultureInfo.InvariantCulture);
          // The XML name LineDashType feeds the LineType property, which RenderElement later maps
          // to Aspose LineType by member name.
          if (appearanceNode.Attributes[LineDashType] != null) chartSeries.Appearance.LineType = (ChartSeriesLineType)Enum.Parse(typeof(ChartSeriesLineType), appearanceNode.Attributes[LineDashType].Value);
        }

        scatterXYChartInfo.ChartSeries.Add(chartSeries);
      }

      return scatterXYChartInfo;
    }

    /// <summary>
    /// Rejects a logarithmic axis whose set Min or Max is zero or negative, since a log scale has
    /// no such values; for example, Log with Min=0 throws, while Linear with Min=0 passes. Unset
    /// bounds are not checked.
    /// </summary>
    void ValidateScatterXYAxes(ChartAxis chartAxis)
    {

      if (chartAxis.ChartAxisType == ChartAxisType.Log)
      {
        if ((chartAxis.Min.HasValue && chartAxis.Min <= 0)
      || (chartAxis.Max.HasValue && chartAxis.Max <= 0))
          throw new XmlToExcelElementTypeConversionException(Constants.EXCEPTIONLOGAXISVALUES);
      }
    }

    /// <summary>
    /// Seeds appearance defaults for three series types; any other type is left untouched.
    /// </summary>
    void ValidateScatterXYChartSeries(ChartSeries chartSeries)
    {
      // Line types lose their markers and get a visible solid line; line colour and width are left
      // to the XML.
      if (chartSeries.SeriesType == ChartSeriesType.StandardLineChartType
      || chartSeries.SeriesType == ChartSeriesType.StandardLineAndMarkerChartType)
      {

        chartSeries.Appearance.Marker = ChartSeriesAppearanceMarker.None;
        chartSeries.Appearance.MarkerSize = 0;
        chartSeries.Appearance.MarkerColour = Constants.DEFAULTBLACKCOLOR;
        chartSeries.Appearance.LineShow = true;
        chartSeries.Appearance.LineType = ChartSeriesLineType.Solid;
      }
      else if (chartSeries.SeriesType == ChartSeriesType.StandardMarkerChartType)
      {
        // Marker-only series get a zero-width solid black line and are marked hidden, unless the
        // Hidden attribute later resets that. While hidden, they are skipped when sizing the
        // layout and are placed in the hidden columns.
        chartSeries.Appearance.LineShow = true;
        chartSeries.Appearance.LineColour = Constants.DEFAULTBLACKCOLOR;
        chartSeries.Appearance.LineWidth = 0.0;
        chartSeries.Appearance.LineType = ChartSeriesLineType.Solid;
        chartSeries.IsHidden = true;
      }
      else if (chartSeries.SeriesType == ChartSeriesType.TrendOnlyChartType)
      {
        // Trend-only series drop their markers and get a zero-width black solid line.
        chartSeries.Appearance.Marker = ChartSeriesAppearanceMarker.None;
        chartSeries.Appearance.MarkerSize = 0;
        chartSeries.Appearance.MarkerColour = Constants.DEFAULTBLACKCOLOR;
        chartSeries.Appearance.LineShow = true;
        chartSeries.Appearance.LineColour = Constants.DEFAULTBLACKCOLOR;
        chartSeries.Appearance.LineWidth = 0.0;
        chartSeries.Appearance.LineType = ChartSeriesLineType.Solid;
      }
    }
    #endregion

    #region Internal Public Methods   

    /// <summary>
    /// Exports the specified scatter XY chart info to a <see cref="Chart"/> object.
    /// <param name="worksheet">The current worksheet.</param>
    /// <param name="exportContext">The export context.</param>
    /// <param name="elementInfo">The current <see cref="ElementInfo"/> to export.</param>
    /// </summary>
    internal override void RenderElement(Worksheet worksheet, SheetLayoutState exportContext, ElementInfo elementInfo)
    {
      HelperUtilities.ValidateNotNull(worksheet, "worksheet");
      HelperUtilities.ValidateNotNull(exportContext, "exportContext");
      HelperUtilities.ValidateNotNull(elementInfo, "elementInfo");

      // The cast throws if the element is not a ScatterXYChartInfo.
      var scatterXYChartInfo = (ScatterXYChartInfo) elementInfo;
      // This must run first: it sets ChartBaseRow and the layout cursors that Charts.Add and
      // AddSeries use below.
      SetChartObjectPosition(scatterXYChartInfo, exportContext);

      // Without a fit line, the points are joined by straight lines; with any fit line type, the
      // chart uses smoothed curves without markers.
      Aspose.Cells.Charts.ChartType chartType = scatterXYChartInfo.FitLineType == ChartFitLineType.None ? Aspose.Cells.Charts.ChartType.ScatterConnectedByLines : Aspose.Cells.Charts.ChartType.ScatterConnectedByCurvesWithoutMarkers;
      // The chart spans Height rows and Width columns, starting at the base row and at the column
      // where the previous element ended. For example, base row 5, end column 3, height 20 and
      // width 8 give rows 5 to 25 and columns 3 to 11.
      int chartIndex = worksheet.Charts.Add(chartType, exportContext.ChartBaseRow, exportContext.LastElementEndColumn, exportContext.ChartBaseRow + scatterXYChartInfo.Height, exportContext.LastElementEndColumn + scatterXYChartInfo.Width);

      Chart chart = worksheet.Charts[chartIndex];

      if (!String.IsNullOrEmpty(scatterXYChartInfo.WatermarkText))
      {
        // The watermark is added only for non-empty text; its outline is turned off so that only
        // the partly transparent fill shows.
        var watermarkShape = chart.Shapes.AddTextEffectInChart(MsoPresetTextEffect.TextEffect1, scatterXYChartInfo.WatermarkText, "Calibri", 48, false, false, 0, 0, 0, 0);
        var watermarkFormat = watermarkShape.FillFormat;
        watermarkFormat.Transparency = scatterXYChartInfo.WatermarkTransparency;
        var watermarkLineFormat = watermarkShape.LineFormat;
        watermarkLineFormat.IsVisible = false;
      }

      // Only visible cells are plotted.
      chart.PlotVisibleCells = true;
      chart.Title.Text = scatterXYChartInfo.Title;
      chart.Name = scatterXYChartInfo.Id;

      for (int chartSeriesIndex = 0; chartSeriesIndex < scatterXYChartInfo.ChartSeries.Count; chartSeriesIndex++)
      {
        ChartSeries chartSeries = scatterXYChartInfo.ChartSeries[chartSeriesIndex];
        // AddSeries runs for this series before its SeriesBoundary ranges are read below.
        AddSeries(worksheet, exportContext, scatterXYChartInfo, chartSeries);

        // The Y range creates the series and the X range is attached afterwards; the second
        // argument is true only for row-oriented series.
        int newChartSeriesIndex = chart.NSeries.Add(chartSeries.SeriesBoundary.SeriesYRange, chartSeries.Orientation == ChartSeriesOrientation.Row);
        Series newChartSeries = chart.NSeries[newChartSeriesIndex];
        newChartSeries.XValues = chartSeries.SeriesBoundary.SeriesXRange;
        newChartSeries.Name = chartSeries.Name;

        // Line-type series are switched to a line series type inside the scatter chart.
        if (chartSeries.SeriesType == ChartSeriesType.StandardLineChartType
        || chartSeries.SeriesType == ChartSeriesType.StandardLineAndMarkerChartType)
        {
          newChartSeries.Type = Aspose.Cells.Charts.ChartType.Line;
        }

        // LineType None keeps the default border style. Other values are mapped to Aspose LineType
        // by member name, so the names must match or Enum.Parse throws.
        if (chartSeries.Appearance.LineType != ChartSeriesLineType.None)
        {
          newChartSeries.Border.Style = (LineType)(Enum.Parse(typeof(LineType), chartSeries.Appearance.LineType.ToString()));
        }

        // The marker style is mapped by name in every case, so each marker value, None included,
        // needs a ChartMarkerType member of the same name. Size and colours are set only for a
        // real marker, with one colour used for both fill and outline.
        newChartSeries.MarkerStyle = (ChartMarkerType)Enum.Parse(typeof(ChartMarkerType), chartSeries.Appearance.Marker.ToString());
        if (chartSeries.Appearance.Marker != ChartSeriesAppearanceMarker.None)
        {
          newChartSeries.MarkerSize = (Int32)chartSeries.Appearance.MarkerSize;
          newChartSeries.MarkerBackgroundColor = HelperUtilities.GetColourFromString(chartSeries.Appearance.MarkerColour);
          newChartSeries.MarkerForegroundColor = HelperUtilities.GetColourFromString(chartSeries.Appearance.MarkerColour);
        }

        // The line's visibility always follows LineShow, while width and colour are applied only
        // when the line is shown.
        newChartSeries.Line.IsVisible = chartSeries.Appearance.LineShow;
        if (chartSeries.Appearance.LineShow)
        {
          newChartSeries.Line.WeightPt = chartSeries.Appearance.LineWidth;
          newChartSeries.Line.Color = HelperUtilities.GetColourFromString(chartSeries.Appearance.LineColour);
        }
      }

      // Legend and axes are set after all series have been added.
      ConvertChartAttributes(chart, scatterXYChartInfo);
      ConvertChartAxes(chart, scatterXYChartInfo, exportContext);
      // Advances the shared cursors: the next row becomes MaxCurrentCellRow, and the end column
      // moves past the chart's widest column plus two, so the next element starts beside this one.
      exportContext.CurrentCellRow = exportContext.MaxCurrentCellRow;
      exportContext.LastElementEndColumn = exportContext.LastElementEndColumn + HelperUtilities.GetMaxColumnForChart(scatterXYChartInfo) + 2;
      exportContext.CurrentCellColumn = exportContext.LastElementEndColumn;

      // CurrentElementSetHeight only grows, keeping the tallest element in the current set. For
      // example, rows 10 to 30 give 20, which replaces a previous 15 but not a previous 25.
      Int32 newElementSetHeight = exportContext.CurrentCellRow - exportContext.LastElementStartRow;
      if (newElementSetHeight > exportContext.CurrentElementSetHeight) exportContext.CurrentElementSetHeight = newElementSetHeight;
    }

    /// <summary>
    /// Records where the chart starts and how much room it and its data need, writing everything
    /// into exportContext for Charts.Add, AddSeries and later elements.
    /// </summary>
    void SetChartObjectPosition(ScatterXYChartInfo scatterXYChartInfo, SheetLayoutState exportContext )
    {
      exportContext.ChartBaseRow = exportContext.CurrentCellRow;
      exportContext.CurrentCellColumn = exportContext.LastElementEndColumn;
      exportContext.LastElementStartRow = exportContext.CurrentCellRow;

      // The chart reserves at least its own Height in rows below the current row.
      exportContext.MaxCurrentCellRow = exportContext.CurrentCellRow + scatterXYChartInfo.Height;

      // maxDataLength starts at the chart height and rises to the longest visible series' data
      // block.
      int maxDataLength = scatterXYChartInfo.Height;

      for (int chartSeriesIndex = 0; chartSeriesIndex < scatterXYChartInfo.ChartSeries.Count; chartSeriesIndex++)
      {
        if (scatterXYChartInfo.ChartSeries[chartSeriesIndex].IsHidden)
        {
          // Hidden series are placed in separate columns, so they do not affect the visible
          // height.
          continue;
        }

        ChartSeries chartSeries = scatterXYChartInfo.ChartSeries[chartSeriesIndex];

        // A floated series stops the scan, so it and every series after it are left out of the
        // height.
        if (chartSeries.IsFloated)
          break;

        // A column-oriented series counts two rows; a row-oriented one counts two per point plus
        // one. For example, 7 points give 15, which exceeds a chart height of 12 and becomes the
        // visible height.
        int currentSeriesLength = chartSeries.Orientation == ChartSeriesOrientation.Column ? 2 : 2 * chartSeries.SeriesPoints.Count + 1;

        if (currentSeriesLength > maxDataLength)
          maxDataLength = currentSeriesLength;
      }

      exportContext.LastVisibleObjectBaseRow = exportContext.CurrentCellRow;
      // The visible object's base column is reset to zero, while its width comes from the chart
      // and its height from the scan above.
      exportContext.LastVisibleChartObjectBaseColumn = 0;
      exportContext.LastVisibleChartObjectWidth = scatterXYChartInfo.Width;
      exportContext.LastVisibleChartObjectHeight = maxDataLength;
    }

    /// <summary>
    /// Picks the cells for one series' X and Y data and advances the matching layout cursor, so
    /// series must be positioned in the order they are written.
    /// </summary>
    void SetSeriesPosition(ScatterXYChartInfo scatterXYChartInfo, ChartSeries chartSeries, SheetLayoutState exportContext, SeriesPosition seriesPosition)
    {
      if (chartSeries.IsHidden)
      {
        // Hidden series take a pair of columns (X, then Y) to the right of all visible data, placed
        // after any hidden columns already used, and take one new row each.
        seriesPosition.CurrentSeriesXColumn = exportContext.MaxCurrentCellColumn + exportContext.HiddenColumnsCount + 1;
        // For example, MaxCurrentCellColumn 10 and HiddenColumnsCount 2 put X in column 13 and Y
        // in column 14.
        seriesPosition.CurrentSeriesYColumn = exportContext.MaxCurrentCellColumn + exportContext.HiddenColumnsCount + 2;
        seriesPosition.CurrentSeriesXRow = exportContext.CurrentCellRowHidden;
        seriesPosition.CurrentSeriesYRow = exportContext.CurrentCellRowHidden;

        // Only the hidden row cursor moves; HiddenColumnsCount is not changed here.
        exportContext.CurrentCellRowHidden = exportContext.CurrentCellRowHidden + 1;
      }
      else
      {
        // Column orientation puts X on one row and Y on the next within one column, then moves the
        // column cursor right by one for the next series.
        if (chartSeries.Orientation == ChartSeriesOrientation.Column)
        {
          seriesPosition.CurrentSeriesXRow = exportContext.CurrentCellRow;
          seriesPosition.CurrentSeriesYRow = exportContext.CurrentCellRow + 1;
          seriesPosition.CurrentSeriesXColumn = exportContext.CurrentCellColumn;
          seriesPosition.CurrentSeriesYColumn = exportContext.CurrentCellColumn;

          exportContext.CurrentCellColumn = exportContext.CurrentCellColumn + 1;
        }
        else
        {
          // Row orientation puts X and Y side by side on one row, then moves the row cursor down
          // two rows.
          seriesPosition.CurrentSeriesXColumn = exportContext.CurrentCellColumn;
          seriesPosition.CurrentSeriesYColumn = exportContext.CurrentCellColumn + 1;
          seriesPosition.CurrentSeriesXRow = exportContext.CurrentCellRow;
          seriesPosition.CurrentSeriesYRow = exportContext.CurrentCellRow;

          exportContext.CurrentCellRow = exportContext.CurrentCellRow + 2;
        }
      }
    }

    void ConvertChartAttributes(Chart chart, ScatterXYChartInfo scatterXYChartInfo)
    {
      chart.ShowLegend = scatterXYChartInfo.LegendShow;
      // Legend position is mapped to Aspose LegendPositionType by member name, so every position
      // value needs a member of the same name.
      chart.Legend.Position = (LegendPositionType)(Enum.Parse(typeof(LegendPositionType), scatterXYChartInfo.LegendPosition.ToString()));
    }

    void ConvertChartAxes(Chart chart, ScatterXYChartInfo scatterXYChartInfo, SheetLayoutState exportContext)
    {
      // The first two axes, in XML order, are X and Y; their bounds are adjusted first, which has
      // an effect only for CSV output.
      ChartAxis xAxis = scatterXYChartInfo.ChartAxes[0];
      AdjustAxisMinMaxValues(xAxis, exportContext);

      ChartAxis yAxis = scatterXYChartInfo.ChartAxes[1];
      AdjustAxisMinMaxValues(yAxis, exportContext);

      // The X axis maps to the category axis, with a bold black 11-point title.
      chart.CategoryAxis.Title.Text = xAxis.Title;
      chart.CategoryAxis.Title.Font.Color = Color.Black;
      chart.CategoryAxis.Title.Font.IsBold = true;
      chart.CategoryAxis.Title.Font.Size = 11;
      // The logarithmic scale follows the axis type; a bound is fixed only when given, and
      // otherwise left automatic.
      chart.CategoryAxis.IsLogarithmic = xAxis.ChartAxisType == ChartAxisType.Log;
      if (xAxis.Min.HasValue)
      {
        chart.CategoryAxis.IsAutomaticMinValue = false;
        chart.CategoryAxis.MinValue = xAxis.Min.Value;
      }
      if (xAxis.Max.HasValue)
      {
        chart.CategoryAxis.IsAutomaticMaxValue = false;
        chart.CategoryAxis.MaxValue = xAxis.Max.Value;
      }

      chart.ValueAxis.Title.Text = yAxis.Title;
      chart.ValueAxis.Title.Font.Color = Color.Black;
      chart.ValueAxis.Title.Font.IsBold = true;
      chart.ValueAxis.Title.Font.Size = 11;
      // The Y title is rotated 90 degrees to run along the vertical axis.
      chart.ValueAxis.Title.RotationAngle = 90;
      chart.ValueAxis.IsLogarithmic = yAxis.ChartAxisType == ChartAxisType.Log;
      if (yAxis.Min.HasValue)
      {
        chart.ValueAxis.IsAutomaticMinValue = false;
        chart.ValueAxis.MinValue = yAxis.Min;
      }
      if (yAxis.Max.HasValue)
      {
        chart.ValueAxis.IsAutomaticMaxValue = false;
        chart.ValueAxis.MaxValue = yAxis.Max;
      }
    }

    /// <summary>
    /// Adjust min/max value for a chart axis
    /// </summary>
    /// <param name="axis">chart axis to be adjusted.</param>
    /// <param name="exportContext">export context</param>
    public void AdjustAxisMinMaxValues(ChartAxis axis, SheetLayoutState exportContext)
    {
      // Only CSV output is adjusted; every other format returns with the bounds unchanged.
      if (exportContext.FileSaveFormat != FileSaveFormat.CSV)
        return;

      // For non-log axes, Min is rounded down to a power of ten: 37 gives log10 1.57, floor 1, so
      // 10; 0.05 gives floor -2, so 0.01. Log axes keep their bounds, and the axis object is
      // changed in place.
      if (axis.ChartAxisType != ChartAxisType.Log && axis.Min.HasValue)
      {
        axis.Min = Math.Pow(10, Math.Floor(Math.Log10(axis.Min.Value)));
      }
      if (axis.ChartAxisType != ChartAxisType.Log && axis.Max.HasValue)
      {
        // Max is rounded up the same way: 370 gives log10 2.57, ceiling 3, so 1000, while an exact
        // power such as 100 stays 100.
        axis.Max = Math.Pow(10, Math.Ceiling(Math.Log10(axis.Max.Value)));
      }
    }

    /// <summary>
    /// Styles one header cell; a hidden header gets a set font colour instead of borders.
    /// </summary>
    void ApplyHeaderFormatting(Cell cell, bool firstElementHeader, XmlToExcel.ObjectModel.ChartSeriesOrientation seriesOrientation, bool isHidden)
    {
      // Changes to this style reach the cell only through the SetStyle call at the end.
      Style style = cell.GetStyle();

      // The first header is bold and unwrapped, and boxed on all four sides when visible.
      if (firstElementHeader)
      {
        style.IsTextWrapped = false;
        style.Font.IsBold = true;

        if (!isHidden)
        {
          style.Borders[BorderType.TopBorder].LineStyle = CellBorderType.Thin;
          style.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;
          style.Borders[BorderType.LeftBorder].LineStyle = CellBorderType.Thin;
          style.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;
        }
      }

      if (!isHidden)
      {
        // Column-oriented headers get top and bottom borders and row-oriented ones get left and
        // right, adding to any box drawn above.
        if (seriesOrientation == XmlToExcel.ObjectModel.ChartSeriesOrientation.Column)
        {
          style.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;
          style.Borders[BorderType.TopBorder].LineStyle = CellBorderType.Thin;
        }
        else
        {
          style.Borders[BorderType.LeftBorder].LineStyle = CellBorderType.Thin;
          style.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;
        }
      }
      else
      {
        style.Font.Color = Constants.HIDDENTABLEFONTCOLOR;
      }

      cell.SetStyle(style);
    }

    void PutCellValue(Cell currentCell, String value)
    {
      // A null value leaves the cell as it is.
      if (value != null)
      {
        var numericValue = XmlToExcel.HelperUtilities.TryParseNumericValue(value);

        // Numeric strings are stored as numbers so that charts can plot them; anything else is
        // stored as text.
        if (numericValue.HasValue)
          currentCell.PutValue(numericValue);
        else
          currentCell.PutValue(value.ToString());
      }
    }

    /// <summary>
    /// Adds a thin border for each side flagged in the column's BorderType; sides that are not
    /// flagged keep whatever border the cell already had.
    /// </summary>
    void SetColumnProperties(Cell cell, TableColumnInfo currentColumnInfo)
    {
      Style style = cell.GetStyle();

      if (EnumExt.HasFlag(currentColumnInfo.BorderType, BorderType.LeftBorder))
        style.Borders[BorderType.LeftBorder].LineStyle = CellBorderType.Thin;

      if (EnumExt.HasFlag(currentColumnInfo.BorderType, BorderType.RightBorder))
        style.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;

      if (EnumExt.HasFlag(currentColumnInfo.BorderType, BorderType.TopBorder))
        style.Borders[BorderType.TopBorder].LineStyle = CellBorderType.Thin;

      if (EnumExt.HasFlag(currentColumnInfo.BorderType, BorderType.BottomBorder))
        style.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;

      cell.SetStyle(style);
    }
    #endregion
  }
}
