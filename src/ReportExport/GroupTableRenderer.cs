using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Macro;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace ReportExport
{

  /// <summary>
  ///   Class GroupTableRenderer
  /// </summary>
  internal class GroupTableRenderer : ElementRenderer2
  {
    /// <summary> ThumbPlot count)</summary>
    private int mThumbPlotCount = 0;
    /// <summary> mShapeCount)</summary>
    private int mShapeCount = 0;
    /// <summary> mFileName)</summary>
    private string mFileName = string.Empty;
    /// <summary> mTableId)</summary>
    private string mTableId;
    /// <summary> mPlotter)</summary>
    private TableLayout2 mPlotter;
    /// <summary> mWriter)</summary>
    private StringWriter mWriter;

    /// <summary>
    ///   Initializes a new instance of the <see cref="GroupTableRenderer" /> class.
    /// </summary>
    public GroupTableRenderer() : base() { }

    /// <summary>
    ///   Renders the group table.
    /// </summary>
    /// <param name="htmlWriter">The HTML writer.</param>
    /// <param name="writer">The writer.</param>
    /// <param name="element">The element.</param>
    /// <param name="file">The file.</param>
    internal override void Render(HtmlTextWriter htmlWriter, StringWriter writer, BaseReportElement element, string file)
    {
      // The counters restart for each table so image file names always begin at 0 in every call.
      this.mThumbPlotCount = 0;
      this.mShapeCount = 0;

      this.mWriter = writer;

      mFileName = file;

      // Get Root element
      // Get main element
      var elementHtmWriter = htmlWriter;
      var elementInfo = element;

      // Check for Errors
      ReportHelpers.RequireNotNull(elementHtmWriter, "htmlWriter");
      ReportHelpers.RequireNotNull(elementInfo, "elementInfo");

      GroupTable tableInfo = (GroupTable)elementInfo;
      this.mTableId = tableInfo.Id;

      // Validate the table
      ReportHelpers.ValidateGroupTableRows(tableInfo);
      // set cell id

      string s = tableInfo.Id;

      // set report properties.
      FontFormatter.AddFontStyleAttributes(htmlWriter, this.ReportProperties);

      // ------------------------ BEGIN TAG = TABLE --------------
      htmlWriter.RenderBeginTag(HtmlTextWriterTag.Table);

      // Setup/Create a new plotter
      this.mPlotter = new TableLayout2(tableInfo, false);

      // render group header
      if (tableInfo.Header != null)
      {
        this.RenderBlockHeader(htmlWriter, tableInfo, s);
      }

      // Process table detail rows
      for (int rowIndex = 0; rowIndex < tableInfo.Row.Length; rowIndex++)
      {
        // Get Row
        this.RenderRow(htmlWriter, tableInfo, rowIndex, s);
      }

      // ------------------------ END TAG = TABLE per compound--------------
      htmlWriter.RenderEndTag();

      return;
    }

    /// <summary>
    ///   Renders the block header.
    /// </summary>
    /// <param name="htmlWriter">The HTML writer.</param>
    /// <param name="rTable">The r table.</param>
    /// <param name="elementId">The element identifier.</param>
    /// <returns>System.String.</returns>
    private void RenderBlockHeader(HtmlTextWriter htmlWriter, GroupTable table, string elementId)
    {
      // if header = not displayed, don;t output
      if (table.Header.DisplayHeaderRowSpecified)
      {
        // When DisplayHeaderRow is not specified, the header row is shown.
        if (!table.Header.DisplayHeaderRow)
        {
          return;
        }
      }

      // <tr>
      var idHR = elementId + "HeaderRow";
      htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, idHR);

      htmlWriter.RenderBeginTag(HtmlTextWriterTag.Tr);

      // are we planning on having a header on the header?
      if (string.IsNullOrEmpty(table.Header.TitleHeader))
      {
        // --------------------- render column headers
        for (int colIndex = 0; colIndex < table.Header.Col.Length; colIndex++)
        {
          // With replicates laid out across columns, each header cell spans the largest replicate
          // count of its column, so the header lines up with the cells RenderRow writes.
          var colSpan = table.RepOrientation == RepOrientation.Horizontal   // Multi replicate spanning do not merge on header..
                         ? ReportHelpers.MaxRepCount(table, colIndex)
                         : 1;
          var headerStr = table.Header.Col[colIndex].Value ?? string.Empty;

          if (table.Header.Col[colIndex].AlignmentHeaderSpecified)
          {
            // Header alignment goes into the shared stylesheet writer as an id rule, and the id
            // must match the one RenderTableHeaderCell builds from elementId, "Th" and the column
            // index.
            this.mWriter.Write("#" + elementId + "Th" + colIndex + "{text-align: " + GetAlignmentString(table.Header.Col[colIndex].AlignmentHeader) + ";}");
          }

          this.RenderTableHeaderCell(htmlWriter, headerStr, colSpan, elementId, colIndex);
        }
      }
      else
      {
        var headerStr = table.Header.TitleHeader;
        var colCount = ReportHelpers.ComputeTotalColumns(table);

        // A title header replaces the column headers with a single cell spanning every column;
        // with -1 its id becomes the header row id followed by "Th".
        this.RenderTableHeaderCell(htmlWriter, headerStr, colCount, idHR, -1 /*-1 indicates no column*/);
      }
      // ------------------------ END TAG = TR--------------
      htmlWriter.RenderEndTag();
    }


    /// <summary>
    ///   Renders the table header cell.
    /// </summary>
    /// <param name="htmlWriter">The HTML writer.</param>
    /// <param name="headerStr">The header string.</param>
    /// <param name="colSpan">The col span.</param>
    /// <param name="eleid">The eleid.</param>
    /// <param name="colIndex">Index of the col.</param>
    /// <returns>System.String.</returns>
    private void RenderTableHeaderCell(HtmlTextWriter htmlWriter, string headerStr, int colSpan, string eleId, int colIndex = -1 /*-1 indicates no column*/)
    {
      HtmlWriterExtensions.AddColspan(htmlWriter, colSpan);

      var addIdStrthCell = eleId + "Th";
      if (colIndex != -1)
      {
        addIdStrthCell += colIndex.ToString();
      }
      htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, addIdStrthCell);
      // <Th>
      htmlWriter.RenderBeginTag(HtmlTextWriterTag.Th);
      htmlWriter.WriteEncodedText(headerStr);
      // </Th>
      htmlWriter.RenderEndTag();
    }

    /// <summary>
    ///   Renders the row.
    /// </summary>
    /// <param name="htmlWriter">The HTML writer.</param>
    /// <param name="folder">The folder.</param>
    /// <param name="rowIndex">Index of the row.</param>
    /// <param name="isOdd">if set to <c>true</c> [is odd].</param>
    /// <returns>System.String.</returns>
    private void RenderRow(HtmlTextWriter htmlWriter, GroupTable table, int rowIndex, string elementId)
    {
      if (table.RepOrientation == RepOrientation.Vertical)
      {
        var loopCount = this.GetNumberOfReps(table, rowIndex);
        for (int lc = 0; lc < loopCount; lc++)
        {
          string rowid = elementId + "Row" + rowIndex.ToString();
          // The Rep suffix is added only when a row splits into several replicate rows, so
          // single-replicate rows keep the plain id.
          if (loopCount > 1)
          {
            rowid = rowid + "Rep" + lc.ToString();
          }
          // <tr>             
          htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, rowid);
          htmlWriter.RenderBeginTag(HtmlTextWriterTag.Tr);

          int colIndex = 0;
          while (colIndex < table.Row[rowIndex].Col.Length)
          {
            this.RenderTableCell(htmlWriter, table, rowIndex, colIndex, lc, rowid + ("Col" + colIndex.ToString()));
            colIndex++;
          }
          // </tr>
          htmlWriter.RenderEndTag();

        }
      }
      else
      {
        string rowid = elementId + "Row" + rowIndex.ToString();
        // <tr> 
        htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, rowid);
        htmlWriter.RenderBeginTag(HtmlTextWriterTag.Tr);
        int colIndex = 0;
        while (colIndex < table.Row[rowIndex].Col.Length)
        {
          // Each column is written once for each replicate of the column's largest count, so every
          // row has the same width even when a cell has fewer reps.
          for (int lc = 0, repCount = ReportHelpers.MaxRepCount(table, colIndex); lc < repCount; lc++)
          {
            this.RenderTableCell(htmlWriter, table, rowIndex, colIndex, lc, rowid + "Col" + colIndex.ToString() + "Rep" + lc.ToString());
          }
          colIndex++;
        }
        // </tr>
        htmlWriter.RenderEndTag();
      }
    }

    /// <summary>
    ///   Renders the table cell.
    /// </summary>
    /// <param name="htmlWriter">The HTML writer.</param>
    /// <param name="table">The table.</param>
    /// <param name="rowIndex">Index of the row.</param>
    /// <param name="colIndex">Index of the col.</param>
    /// <param name="repIndex">Index of the rep.</param>
    /// <param name="id">The cell identifier.</param>
    private void RenderTableCell(HtmlTextWriter htmlWriter, GroupTable table, int rowIndex, int colIndex, int repIndex, string id)
    {
      TableRow row = table.Row[rowIndex];
      TableCell cell = row.Col[colIndex];

      //Check Merge left is set
      if (cell.MergeLeftSpecified)
      {
        // A cell with MergeLeft is skipped for this replicate, because the neighbour that
        // CountMergedColumns counts already widened its span to cover this cell.
        if (cell.MergeLeft)
        {
          // current row-col skipped, as a subsequent row-col already provided a span
          return;
        }
      }

      var colSpan = 1;
      // calculate col span..
      if (ReportHelpers.CountMergedColumns(table, row, colIndex) != 0)
      {
        // The span is the cell itself plus the merged columns counted, e.g. 2 merged gives colspan
        // 3.
        colSpan = ReportHelpers.CountMergedColumns(table, row, colIndex) + 1;
      }

      HtmlWriterExtensions.AddColspan(htmlWriter, colSpan);
      htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, id);
      this.SetStylesByRepIndex(table, rowIndex, colIndex, repIndex, id);

      // <td>
      htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);

      // By default there are no text tags
      int tagTermnCount = this.TableBold(htmlWriter, cell, repIndex);
      this.TableCellText(htmlWriter, cell, repIndex);
      // The loop runs one more time than the count of B/S tags opened, so the extra RenderEndTag
      // closes the td; the count must match the tags TableBold opened or the markup nests wrongly.
      for (int termIndex = 0; termIndex <= tagTermnCount; termIndex++)
      {
        htmlWriter.RenderEndTag();
      }
    }

    /// <summary>
    ///   Tables the bold.
    /// </summary>
    /// <param name="htmlWriter">The HTML writer.</param>
    /// <param name="cellItem">The cell item.</param>
    /// <returns>System.Int32.</returns>
    private int TableBold(HtmlTextWriter htmlWriter, TableCell cell, int repIndex)
    {
      // Returns how many inline tags were opened (0 to 2) so the caller can close them plus the
      // cell; B is opened before S, so they close as S then B.
      var tagLengthWritten = 0;
      if (cell.BoldSpecified)
      {
        if (cell.Bold)
        {
          htmlWriter.RenderBeginTag(HtmlTextWriterTag.B);
          tagLengthWritten++;
        }
      }

      // Strike out 
      //   bit more complex, this is at the cell level or along each rep level, but if cell Rep is tru 
      if ((cell.Rep != null && cell.Rep.Length > repIndex && cell.Rep[repIndex].Strikethrough) || cell.Strikethrough)
      {
        htmlWriter.RenderBeginTag(HtmlTextWriterTag.S);
        tagLengthWritten++;
      }

      return tagLengthWritten;
    }

    /// <summary>
    ///   Tables the cell text.
    /// </summary>
    /// <param name="htmlWriter">The HTML writer.</param>
    /// <param name="cellItem">The cell item.</param>
    /// <param name="rowIndex">Index of the row.</param>
    /// <param name="colIndex">Index of the col.</param>
    /// <param name="repIndex">Index of the rep.</param>
    /// <param name="isLast">if set to <c>true</c> [is last].</param>
    /// <returns>System.String.</returns>
    private void TableCellText(HtmlTextWriter htmlWriter, TableCell cell, int repIndex)
    {
      // Check if Shape is used, there is no text..display shape only..!
      if (repIndex == 0)
      {
        // Shape icons appear only on the first replicate; a cell.Shape ends the cell there, while
        // icon settings alone still let the plot, image or text follow.
        if (ShapeIconExtensions.HasShapeIconSettings(cell) || cell.Shape != null)
        {
          var shapeIcon = this.GetShapeIcon(cell);
          htmlWriter.Write(shapeIcon);
          if (cell.Shape != null)
          {
            return;
          }
        }
      }

      // Check if ThumnbPlot is used.. Lets put plot on first result. ONLY
      if (cell.ThumbPlot != null && repIndex == 0)
      {
        this.OutputThumnbPlot(htmlWriter, cell.ThumbPlot);
        return;
      }
      // Check if Stockimages are used..
      else if (cell.StockImage != null || cell.StockImageIconSpecified)
      {
        // StockImageIcon takes priority over StockImage; with the icon set, the text is still
        // written after the image, but with only StockImage the cell shows the image alone.
        var si = cell.StockImageIconSpecified ? cell.StockImageIcon : cell.StockImage.Type;
        this.OutputStockImage(htmlWriter, si);
        if (!cell.StockImageIconSpecified)
        {
          return;
        }
      }
      else if (cell.Rep != null)
      {
        // Per-replicate plots are checked only when the cell has no cell-level plot for rep 0 and
        // no stock image.
        if (cell.Rep.Length > repIndex)
        {
          if (cell.Rep[repIndex].ThumbPlot != null)
          {
            this.OutputThumnbPlot(htmlWriter, cell.Rep[repIndex].ThumbPlot);
            return;
          }
        }
      }
      // Output text
      this.OutputText(htmlWriter, cell, repIndex);
    }

    /// <summary>
    ///   Gets the SVG markup of the cell's shape icon.
    /// </summary>
    /// <param name="cell">The cell.</param>
    /// <returns>System.String.</returns>
    private string GetShapeIcon(TableCell cell)
    {
      // Despite the name, this is true when the cell has shape icon settings, and then those
      // settings win over cell.Shape; otherwise cell.Shape is used.
      bool noShapeIcon = ShapeIconExtensions.HasShapeIconSettings(cell);

      string fill;
      if (!noShapeIcon)
      {
        fill = cell.Shape != null && !String.IsNullOrEmpty(cell.Shape.FillColour) ? cell.Shape.FillColour : "red";
      }
      else
      {
        fill = !String.IsNullOrEmpty(cell.ShapeIconFillColour) ? cell.ShapeIconFillColour : "red";
      }
      string stroke;
      if (!noShapeIcon)
      {
        stroke = cell.Shape != null && !String.IsNullOrEmpty(cell.Shape.LineColour) ? cell.Shape.LineColour : "black";
      }
      else
      {
        stroke = !String.IsNullOrEmpty(cell.ShapeIconLineColour) ? cell.ShapeIconLineColour : "black";
      }

      ShapeIconType? type;
      if (!noShapeIcon)
      {
        type = cell.Shape != null ? cell.Shape.Type : null;
      }
      else
      {
        type = cell.ShapeIconType;
      }

      // Colours go into attribute values built by concatenation, so they are encoded before being
      // placed inside the quotes.
      fill = HttpUtility.HtmlAttributeEncode(fill);
      stroke = HttpUtility.HtmlAttributeEncode(stroke);

      // The triangle type is drawn as a 12x3 bar with its outline in the fill colour; every other
      // type, including null, becomes a 16x16 circle.
      if (type == ShapeIconType.Line)
      {
        stroke = fill;
        return @"<svg width=""16"" height=""10"" ><rect x=""0"" y=""3"" width=""12"" height=""3"" stroke=""" + stroke + @""" stroke-width=""1"" fill=""" + fill + @""" /></svg>";
      }
      return @"<svg width=""16"" height=""16"" ><circle cx=""7.5"" cy=""7.5"" r=""7"" stroke=""" + stroke + @""" stroke-width=""1"" fill=""" + fill + @""" /></svg>";
    }

    /// <summary>
    ///   Outputs the text.
    /// </summary>
    /// <param name="htmlWriter">The HTML writer.</param>
    /// <param name="cellItem">The cell item.</param>
    /// <param name="repIndex">Index of the rep.</param>
    /// <returns>System.String.</returns>
    private void OutputText(HtmlTextWriter htmlWriter, TableCell cell, int repIndex)
    {
      string out_str = string.Empty;
      if (cell.Rep != null)
      {
        if (cell.Rep.Length > repIndex)
        {
          // we are always going to use the first text
          out_str = cell.Rep[repIndex].Text[0];
        }
      }
      else if (cell.Text != null && repIndex == 0)
      {
        // if we are set at 0 and no rep, then use the first text...
        out_str = cell.Text[0];
      }

      // Text is passed through template translation and then HTML-encoded, so markup in the result
      // shows as literal text.
      htmlWriter.WriteEncodedText(TemplateTextResolver.TranslateExpression(out_str));

      return;
    }

    /// <summary>
    ///   Saves the stock image next to the output file and writes its image tag.
    /// </summary>
    /// <param name="htmlWriter">The HTML writer.</param>
    /// <param name="dashboardIconType">The stock image type.</param>
    private void OutputStockImage(HtmlTextWriter htmlWriter, StockImageType dashboardIconType)
    {
      using (var dashboardImageStream = StockImageLoader.OpenStockImage(dashboardIconType))
      {
        // File names come from the table's id and a counter that Render resets, so each table numbers
        // its images from 0; FileMode.Create replaces older files of the same name.
        string chartPath = Path.Combine(Path.GetDirectoryName(this.mFileName), string.Format("{0}stockImage{1}.png", this.mTableId, this.mShapeCount++));
        using (var fs = new FileStream(chartPath, FileMode.Create))
        {
          dashboardImageStream.CopyTo(fs);
          fs.Flush();
        }

        htmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Margin, "0px 2px 0px 0px");

        ReportImageHelper.RenderImageTag(htmlWriter, chartPath, false);
      }
    }
    /// <summary>
    /// Outputs the thumnb plot.
    /// </summary>
    /// <param name="htmlWriter">The HTML writer.</param>
    /// <param name="thumbPlot">The thumb plot.</param>
    private void OutputThumnbPlot(HtmlTextWriter htmlWriter, ThumbPlot thumbPlot)
    {
      using (var chartMemSt = this.mPlotter.GetThumbPlotMemoryStream(thumbPlot))
      {
        // Plot files use their own counter, separate from stock images, so stockImage0 and
        // thumbPlot0 can sit side by side.
        string chartPath = Path.Combine(Path.GetDirectoryName(this.mFileName), string.Format("{0}thumbPlot{1}.png", this.mTableId, this.mThumbPlotCount++));
        using (var fs = new FileStream(chartPath, FileMode.Create))
        {
          chartMemSt.WriteTo(fs);
          fs.Flush();
        }

        ReportImageHelper.RenderImageTag(htmlWriter, chartPath, false);
      }
    }

    /// <summary>
    ///   Writes the style rule of a cell for the given replicate.
    /// </summary>
    /// <param name="table">The table.</param>
    /// <param name="rowIndex">Index of the row.</param>
    /// <param name="colIndex">Index of the col.</param>
    /// <param name="repIndex">Index of the rep.</param>
    /// <param name="elementId">The element identifier.</param>
    private void SetStylesByRepIndex(GroupTable table, int rowIndex, int colIndex, int repIndex, string elementId)
    {
      TableRow row = table.Row[rowIndex];
      TableCell cell = row.Col[colIndex];

      bool needsStyle = false;
      // Generate style..       
      string s = "#" + elementId + "{";

      // Row Colour => Back, 
      if (row.BackColour != null)
      {
        needsStyle = true;
        s += "background-color: " + CssColour(row.BackColour) + ";";
      }

      // Row Colour => For,
      if (row.ForeColour != null)
      {
        needsStyle = true;
        s += "color: " + CssColour(row.ForeColour) + ";";
      }

      // Cel Colour => Back,
      if (cell.BackColour != null)
      {
        needsStyle = true;
        s += "background-color: " + CssColour(cell.BackColour) + ";";
      }

      // Cel Colour => For,
      if (cell.ForeColour != null)
      {
        needsStyle = true;
        s += "color: " + CssColour(cell.ForeColour) + ";";
      }

      if (cell.Rep != null)
      {
        if (cell.Rep.Length > repIndex)
        {
          TableCellRep repCell = cell.Rep[repIndex];
          if (repCell.BackColour != null)
          {
            needsStyle = true;
            s += "background-color: " + CssColour(repCell.BackColour) + ";";
          }
          if (repCell.ForeColour != null)
          {
            needsStyle = true;
            s += "color: " + CssColour(repCell.ForeColour) + ";";
          }
        }
      }


      // Cel Alignment
      if (cell.AlignmentSpecified)
      {
        needsStyle = true;
        s += "text-align: " + GetAlignmentString(cell.Alignment) + ";";

      }
      else if (table.Header != null)
      {
        // cel alignment Header Colour
        if (table.Header.Col[colIndex].AlignmentBodySpecified)
        {
          needsStyle = true;
          s += "text-align: " + GetAlignmentString(table.Header.Col[colIndex].AlignmentBody) + ";";
        }
      }

      s += "}";
      // The rule is written only when some property was added, to avoid emitting empty selectors.
      if (needsStyle)
      {
        this.mWriter.Write(s);
      }
    }

    /// <summary>
    ///   Gets the number of reps.
    /// </summary>
    /// <param name="folder">The folder.</param>
    /// <param name="colIndex">Index of the col.</param>
    /// <returns>System.Int32.</returns>
    private int GetNumberOfReps(GroupTable table, int colorrowIndex)
    {
      // Row orientation keeps one table row per data row; column orientation adds a table row for
      // each replicate, taking the largest Rep length in the row with a floor of 1 (e.g. reps 2
      // and 3 give 3 rows).
      return table.RepOrientation == RepOrientation.Horizontal 
        ? 1
        : table.Row[colorrowIndex].Col.Where(c => c.RepSpecified).Select(tc => tc.Rep.Length).Concat(new[] { 1 }).Max();
    }

    /// <summary>
    ///   Gets a colour value for use inside a CSS rule; values that would end the declaration or the rule are dropped.
    /// </summary>
    /// <param name="colour">The colour.</param>
    /// <returns>System.String.</returns>
    private static string CssColour(string colour)
    {
      // Any colour holding a character that could close the declaration, the rule or the style
      // element is replaced by an empty value rather than written as is.
      return colour.IndexOfAny(new[] { ';', '{', '}', '<', '>', '\\', '"', '\'' }) < 0 ? colour : string.Empty;
    }

    /// <summary>
    ///   Gets the CSS text alignment.
    /// </summary>
    /// <param name="alignment">The alignment.</param>
    /// <returns>System.String.</returns>
    private string GetAlignmentString(Alignment alignment)
    {
      switch (alignment)
      {
        case Alignment.Centre:
          return "center";
        case Alignment.Left:
          return "left";
        default:
          return "right";
      }
    }

  }
}
