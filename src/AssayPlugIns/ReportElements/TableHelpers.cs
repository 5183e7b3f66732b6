/*
 * Builds report table markup as XElement trees. Each public method returns a GroupTable element
 * carrying an id, optional float and target sheet attributes, an optional extra attribute, and one
 * Row of Col elements per input row. The no-header builders measure each column's longest text and
 * attach a width attribute to the first row's cells only. The header builders emit a Header
 * element instead and leave data rows without widths. GetStringForCol and GetMaxWidthForEachCol
 * compute the widths for the list-based table, and OutputColumns turns one row's strings into Col
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AssayPlugIns.ReportElements
{
  public class TableHelpers
  {
    /// <summary>
    /// Two-column table without a header, where the first row carries both column widths. The
    /// widths are computed before any row is built, so empty data makes Max throw.
    /// </summary>
    public static XElement CreateTwoColumnTableNoHeader(
      IEnumerable<Tuple<string, string>> data, 
      bool @float = false,
      string targetSheetName = "",
      string id = "TwoColumnTableNoHeader",
      XAttribute attribute = null)
    {
      // Counts the rows emitted by the Select below. The lambda captures it and reads it while the
      // XElement constructor enumerates the rows.
      var rowCount = 0;
      // Each width is the longest text in that column plus one, so rows ("Name","Alice") and
      // ("Id","7") give 5 and 6. data is enumerated here, on the next line and again for the rows,
      // so it must yield the same items each time.
      var maxCharsCol1 = data.Select(x => x.Item1.Length).Max() + 1;
      var maxCharsCol2 = data.Select(x => x.Item2.Length).Max() + 1;

      // Within each row the first Col tests rowCount before the second Col increments it. As a
      // result both cells of row 0 get widths and every later row gets none.
      return new XElement("GroupTable",
                          ReportElementHelpers.NewAttributeId(id),
                          @float ? ReportElementHelpers.NewAttributeFloat(true) : null,
                          ReportElementHelpers.NewAttributeSheetNameIfSpecified(targetSheetName),
                          attribute,
                          data.Select(row => 
                            new XElement( "Row", 
                              new XElement("Col",row.Item1, rowCount == 0 ? ReportElementHelpers.NewAttributeColumnWidth(maxCharsCol1) : null),
                              new XElement("Col",row.Item2, rowCount++ == 0 ? ReportElementHelpers.NewAttributeColumnWidth(maxCharsCol2) : null))
                          )
      );
    }
    /// <summary>
    /// The header row puts the header text in the first column and an empty second column, both
    /// auto-fit with no left or right border. Data rows carry no width attributes.
    /// </summary>
    public static XElement CreateTwoColumnTableWithHeader(string header, IEnumerable<Tuple<string, string>> data, bool @float = false, string targetSheetName = "", string id = "TwoColumnTableWithHeader", XAttribute attribute = null)
    {
      return new XElement( "GroupTable",
                           ReportElementHelpers.NewAttributeId(id),
                           @float ? ReportElementHelpers.NewAttributeFloat(true) : null,
                           ReportElementHelpers.NewAttributeSheetNameIfSpecified(targetSheetName),
                           attribute,
                           new XElement("Header", 
                                        new XElement("Col", header, ReportElementHelpers.NewAttributeAutoFit(true), ReportElementHelpers.NewAttributeBorderLeft(false), ReportElementHelpers.NewAttributeBorderRight(false)),
                                        new XElement("Col", "",     ReportElementHelpers.NewAttributeAutoFit(true), ReportElementHelpers.NewAttributeBorderLeft(false), ReportElementHelpers.NewAttributeBorderRight(false))),
                           data.Select(row => 
                             new XElement("Row", 
                                          new XElement("Col", row.Item1), 
                                          new XElement("Col", row.Item2))
                           )
      );
    }

    /// <summary>
    /// Lazily yields the cell at index col from each row. A row with fewer cells throws when it is
    /// reached.
    /// </summary>
    private static IEnumerable<string> GetStringForCol(IEnumerable<List<string>> data, int col)
    {
      foreach(var row in data)
      {
        yield return row[col];
      }
    }

    /// <summary>
    /// Yields one width per column: the longest cell, or the header when headers are given and it
    /// is longer, plus one. Rows ["ab","c"] and ["x","yyy"] give widths 3 and 4.
    /// </summary>
    private static IEnumerable<int> GetMaxWidthForEachCol(IEnumerable<List<string>> data, List<string> columnHeaders = null)
    {
      // The column count comes from the first row, so empty data throws here and extra cells in
      // later rows are not measured.
      var cols = data.First().Count;
      for(int i=0; i<cols; i++)
      {
        var maxChars = GetStringForCol(data, i).Select(x => x.Length).Max();

        if (columnHeaders != null)
        {
          // columnHeaders needs at least as many entries as the first row has cells.
          var headerLength = columnHeaders[i].Length;
          if (headerLength > maxChars)
            maxChars = headerLength;
        }
          
        yield return maxChars + 1;
      }
      
    }

    /// <summary>
    /// Unlike the other builders, this one always sets the float attribute. Every row must have as
    /// many cells as the first, or OutputColumns throws ArgumentException.
    /// </summary>
    public static XElement CreateTableNoHeader(IEnumerable<List<string>> data, string targetSheetName = "", string id = "Table", XAttribute attribute = null)
    {
      var rowCount = 0;
      // Materialised once so that the width pass and the row pass read the same rows.
      var dataArray = data as List<string>[] ?? data.ToArray();
      // colWidths is a lazy iterator, so each OutputColumns call re-runs it over dataArray when it
      // calls ToArray.
      var colWidths = GetMaxWidthForEachCol(dataArray);

      // rowCount++ passes 0 for the first row, which is the only row that receives the widths.
      return new XElement("GroupTable",
                          ReportElementHelpers.NewAttributeId(id),
                          ReportElementHelpers.NewAttributeFloat(true),
                          ReportElementHelpers.NewAttributeSheetNameIfSpecified(targetSheetName),
                          attribute,
                          dataArray.Select(row => new XElement("Row", OutputColumns(rowCount++, row, colWidths)))
      );
    }

    /// <summary>
    /// Header cells auto-fit and the header row gets height 30. Data rows are emitted without
    /// widths, so their cell counts are not checked against the headers.
    /// </summary>
    public static XElement CreateTableWithHeader(IEnumerable<List<string>> data, List<string> columnHeaders, bool @float = false, string targetSheetName = "", string id = "Table", XAttribute attribute = null)
    {
      var rowCount = 0;
      var dataArray = data as List<string>[] ?? data.ToArray();

      return new XElement("GroupTable",
                          ReportElementHelpers.NewAttributeId(id),
                          @float ? ReportElementHelpers.NewAttributeFloat(true) : null,
                          ReportElementHelpers.NewAttributeSheetNameIfSpecified(targetSheetName),
                          attribute,
                          new XElement("Header", 
                                       ReportElementHelpers.NewAttributeRowHeight(30),
                                        columnHeaders.Select(col => new XElement("Col", col, ReportElementHelpers.NewAttributeAutoFit(true)))),
                          dataArray.Select(row => new XElement("Row", OutputColumns(rowCount++, row)))
      );
    }

    /// <summary>
    /// Builds the Col elements for one row. With widths, the row must match their count and width
    /// attributes go only on row 0. Without widths, every cell is emitted as it is.
    /// </summary>
    private static IEnumerable<XElement> OutputColumns(int rowNumber, List<string> row, IEnumerable<int> _colWidths = null)
    {
      if (_colWidths != null)
      {
        var colWidths = _colWidths.ToArray();
        // A row whose length differs from the column count throws ArgumentException.
        if (colWidths.Count() != row.Count())
          throw new ArgumentException();
        for (int i = 0; i < colWidths.Count(); i++)
          yield return new XElement("Col", row[i], rowNumber == 0  ? ReportElementHelpers.NewAttributeColumnWidth(colWidths[i]) : null);
      }
      else
      {
        for (int i = 0; i < row.Count(); i++)
          yield return new XElement("Col", row[i]);
      }
    }
  }
}
