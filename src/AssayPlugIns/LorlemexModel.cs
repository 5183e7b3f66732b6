/*
 * Turns a semicolon-separated instrument export into a block of Ct values for one assay.
 * CreateRawDataFileForMantaForAssay reads and parses the file into Row records,
 * GetSortedItemsForAssay keeps the rows whose FAMMGBName equals the assay name and orders them by
 * sample ID, and OutputDataForAssay writes their CtValue fields twelve per line. Globals holds the
 * separator and radix characters used during parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace AssayPlugIns
{
  class LorlemexModel
  {
    /// <summary>
    /// Holds one data line as raw strings, with no numeric conversion.
    /// </summary>
    private struct Row
    {
      /// <summary>
      /// Maps fields by position, so the column order of the export is fixed: index 0 is the ID and
      /// index 9 is the Ct threshold.
      /// </summary>
      public Row(string[] fields)
        : this()
      {
        this.ID = fields[0];
        this.SampleName = fields[1];
        this.SampleType = fields[2];
        this.SampleRConc = fields[3];
        this.FAMMGBName = fields[4];
        this.FAMMGBType = fields[5];
        this.CtValue = fields[6];
        this.CtQuality = fields[7];
        this.CtCall = fields[8];
        this.CtThreshold = fields[9];
      }
      public string ID { get; private set; }
      public string SampleName { get; private set; }
      public string SampleType { get; private set; }
      public string SampleRConc { get; private set; }
      public string FAMMGBName { get; private set; }
      public string FAMMGBType { get; private set; }
      public string CtValue { get; private set; }
      public string CtQuality { get; private set; }
      public string CtCall { get; private set; }
      public string CtThreshold { get; private set; }

      public override string ToString()
      {
        return string.Format("ID: {0}, SampleName: {1}, SampleType: {2}, SampleRConc: {3}, FAMMGBName: {4}, FAMMGBType: {5}, CtValue: {6}, CtQuality: {7}, CtCall: {8}, CtThreshold: {9}", ID, SampleName, SampleType, SampleRConc, FAMMGBName, FAMMGBType, CtValue, CtQuality, CtCall, CtThreshold);
      }

      /// <summary>
      /// Prints the assay name, ID, sample name and Ct value, each followed by a space.
      /// </summary>
      public string ToStringShort()
      {
        return string.Format("{4} {0} {1} {6} ", ID, SampleName, SampleType, SampleRConc, FAMMGBName, FAMMGBType, CtValue, CtQuality, CtCall, CtThreshold);
      }
    }

    /// <summary>
    /// These are mutable statics. Changing them affects every later parse.
    /// </summary>
    static class Globals
    {
      public static char separator = ';';
      public static char radixInSource = ',';
      public static char radixCurrent = '.';
    }

    public class CaseInsensitiveComparer : IComparer<string>
    {
      public int Compare(string x, string y)
      {
        return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
      }
    }

    public class SampleIdComparer : IComparer<string>
    {
      /* ID should start with the letter 'S' followed by a two digit number */
      public int Compare(string x, string y)
      {
        // Both IDs must start with an uppercase 'S', or the comparison throws.
        if (!x.StartsWith("S") || !y.StartsWith("S"))
        {
          throw new InvalidDataException(string.Format("Sample ID is not in expected format: {0} and {1}", x, y));
        }
        // Compares the two characters after 'S' as integers. For example, "S03" against "S12"
        // gives 3 against 12, so the result is -1.
        x = x.Substring(1, 2);
        y = y.Substring(1, 2); /* assuming two digit number */
        int x1 = Int32.Parse(x);
        int y1 = Int32.Parse(y);

        if (x1 > y1) {
          return 1;
        }
        if (x1 < y1) {
          return -1;
        }
        return 0;
      }
    }


    public class AlphaEndingWithNumberComparer : IComparer<string>
    {
      public int Compare(string x, string y)
      {
        // A shorter string always sorts first, so "A9" comes before "A10". Only strings of equal
        // length are compared text-wise, ignoring case.
        if (x.Length == y.Length)
        {
          return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        }
        else if (x.Length > y.Length)
        {
          return 1; /* x > y */
        }
        else
        {
          return -1; /* x < y */
        }
      }
    }

    public static void CreateRawDataFileForMantaForAssay(string inputFilePath, string assayName, string outputFilePath)
    {
      string content = File.ReadAllText(inputFilePath);

      // The radix swap runs over the whole text before splitting, so it also changes commas in
      // names. The separator must therefore differ from radixInSource.
      content = content.Replace(Globals.radixInSource, Globals.radixCurrent);
      string[] lines = content.Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
      List<Row> rows = new List<Row>();
      // Starts at index 10, skipping the first ten non-empty lines as header.
      for (int i = 10; i < lines.Length; i++)
      {
        string[] fields = lines[i].Split(Globals.separator);

        if (fields.Length != 10)
        {
          // The reported line number is the zero-based index among non-empty lines.
          throw new InvalidDataException(string.Format("Line {0} does not contain 10 fields", i));
        }

        rows.Add(new Row(fields));
      }

      IOrderedEnumerable<Row> sorted = GetSortedItemsForAssay(assayName, rows);

      OutputDataForAssay(sorted, outputFilePath);
    }

    private static IOrderedEnumerable<Row> GetSortedItemsForAssay(string assayName, List<Row> data)
    {
      // The assay name must match exactly, including case.
      IEnumerable<Row> query = data.Where(row => row.FAMMGBName == assayName);

      return query.OrderBy(row => row.ID, new SampleIdComparer());
    }

    private static string GetRegExpNumber(char decimalSeparator)
    {
      return "^(\\-)?(\\d+|(\\d*\\" + decimalSeparator + "\\d+))$";
    }

    private static void OutputDataForAssay(IOrderedEnumerable<Row> sorted, string outputFilePath)
    {
      StringBuilder sb = new StringBuilder();
      int numOut = 0;
      // Each value is followed by a space, and a CRLF is added after every twelfth value. For
      // example, 24 rows produce two full lines. With no matching rows, an empty file is written.
      Action<string> output = delegate(string s) { sb.Append(s + " "); numOut++; if (numOut % 12 == 0) { sb.Append("\r\n"); }};
      
      foreach (Row row in sorted)
      {
        output(row.CtValue);
      }
      // Creates or overwrites the output file.
      using (StreamWriter outFile = new StreamWriter(outputFilePath))
      {
        outFile.Write(sb.ToString());
      }
    }

  }
}
