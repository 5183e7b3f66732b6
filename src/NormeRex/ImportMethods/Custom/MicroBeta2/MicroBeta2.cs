/*
 * Checks and imports a line-based text export, turning each plate block into an 8-row by 12-column
 * grid of numbers plus key/value metadata. Import walks one line enumerator in sequence: header
 * metadata, then the plate blocks after "PLATES:", then the "Total count rate:" footer. Each step
 * leaves the enumerator on the line the next one expects, so their order cannot change. The
 * compatibility check reads the file through its own enumerator. Results report a single raw 12x8
 * matrix definition unless the context supplies matrices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.MicroBeta2
{
  public class MicroBeta2 : IImportMethodCustom
  {
    private const string TotalCountRate = "Total count rate:";

    private static readonly string[] _supportedExtensions = { ".dat", ".txt" };

    public string Name => "MicroBeta2";

    public bool CheckCompatibility(IImportFile file, IImportContext context) =>
      new CompatibilityValidator(Name, ValidateContent, null, _supportedExtensions).Validate(file, context);

    private ContentValidationResult ValidateContent(IImportFile file, IImportContext context)
    {
      ContentValidationResult result = ContentValidationResult.Failed();
      using var enumerator = file.ReadLines().GetEnumerator();
      // The first line is skipped; the second and third lines must match exactly, and "PLATES:"
      // may appear anywhere later.
      enumerator.MoveNext();
      enumerator.MoveNext();
      if (enumerator.Current != "RUN INFORMATION:")
        return result;
      enumerator.MoveNext();
      if (enumerator.Current != "================")
        return result;
      while (enumerator.MoveNext())
      {
        if (enumerator.Current == "PLATES:")
          return ContentValidationResult.Success(Measurements);
      }

      return result;
    }

    public ICustomImportResult Import(IImportFile file, IImportContext context)
    {
      if (!CheckCompatibility(file, context))
        return new CustomImportResult($"The file {file.Path} is not compatible with {Name} custom import method.");

      var metaData = new List<MetaData>();
      Containers<double> containers;
      string[] blockNames;
      SupportedMeasurements supportedMeasurements;
      using var enumerator = file.ReadLines().GetEnumerator();
      // Positions on the first line so the header reader records it as the original filename.
      enumerator.MoveNext();
      try
      {
        // AddRange consumes the lazy header iterator completely, moving the shared enumerator
        // before plate parsing begins.
        metaData.AddRange(ImportHeaderMeta(enumerator));
        containers = new Containers<double>(ImportNumericalData(enumerator).Select(m => new Container<double>(m)));
        metaData.AddRange(ImportFooterMeta(enumerator));
      }
      catch (Exception ex)
      {
        // Structure and number-parsing errors thrown by the readers become a failed result
        // carrying the message.
        return new CustomImportResult(ex.Message);
      }

      blockNames = Enumerable.Range(1, containers.Count).Select(i => $"Plate {i}").ToArray();
      supportedMeasurements = Measurements;
      // The context's measurements replace the defaults only when they contain at least one
      // matrix.
      if (context?.Measurements?.Matrices.Any() == true)
        supportedMeasurements = context.Measurements;

      return new CustomImportResult(metaData.ToArray(), file.GetRaw(), containers, blockNames, supportedMeasurements, Name);
    }

    private IEnumerable<MetaData> ImportHeaderMeta(IEnumerator<string> enumerator)
    {
      yield return new MetaData("Original Filename", "Original Filename", enumerator.Current);
      // Three steps move from the first line to the fourth, which should hold the counting
      // protocol line; if the regex fails, both groups yield empty strings.
      enumerator.MoveNext();
      enumerator.MoveNext();
      enumerator.MoveNext();
      if (enumerator.Current == null)
        yield break;

      var matches = Regex.Match(enumerator.Current, @"^Counting protocol no:\s+(?<no>[\d]+)\s+(?<date>[\w\s\-\:]+)\s*$");
      yield return new MetaData("Counting protocol no", "Counting protocol no", matches.Groups["no"].Value);
      yield return new MetaData("Measurement Date/Time", "Measurement Date/Time", matches.Groups["date"].Value);

      while (enumerator.MoveNext())
      {
        if (enumerator.Current == null || enumerator.Current.Equals("COLUMNS:"))
          yield break;

        // Only lines with exactly one colon become metadata, so values containing colons, such as
        // times, are dropped.
        string[] splited = enumerator.Current.Split(':');
        if (splited.Length == 2)
          yield return new MetaData(splited[0].Trim(), splited[0].Trim(), splited[1].Trim());
      }
    }

    private IEnumerable<MetaData> ImportFooterMeta(IEnumerator<string> enumerator)
    {
      if (enumerator.Current == null || !enumerator.Current.StartsWith(TotalCountRate))
        throw new InvalidOperationException("Unable to import an expected `Total count rate:` meta data value.");

      yield return new MetaData("Total count rate", "Total count rate", enumerator.Current.Substring(TotalCountRate.Length).Trim());
    }

    private IEnumerable<Matrix1D<double>> ImportNumericalData(IEnumerator<string> enumerator)
    {
      while (enumerator.MoveNext())
      {
        if (enumerator.Current == null)
          yield break;

        if (enumerator.Current.Equals("PLATES:"))
        {
          // Skips two lines after "PLATES:" so Current is the first "Plate " line; if "PLATES:"
          // never appears, Current ends up null and ImportMatrix throws.
          enumerator.MoveNext();
          enumerator.MoveNext();
          break;
        }
      }

      // ImportMatrix returns one line past its block, and the loop condition advances once more.
      // That leaves two lines between a block's last row and the next "Plate " or "Total count
      // rate:" line, where Current stays for the footer reader.
      do
      {
        yield return ImportMatrix(enumerator);

      } while (enumerator.MoveNext() && enumerator.Current != null && !enumerator.Current.StartsWith(TotalCountRate));
    }

    private Matrix1D<double> ImportMatrix(IEnumerator<string> enumerator)
    {
      if (enumerator.Current?.StartsWith("Plate ") != true)
        throw new InvalidOperationException("Unsupported file structure: no `Plate #` line.");

      // Eight steps move from the "Plate " line to the first data row.
      enumerator.MoveNext();
      enumerator.MoveNext();
      enumerator.MoveNext();
      enumerator.MoveNext();
      enumerator.MoveNext();
      enumerator.MoveNext();
      enumerator.MoveNext();
      enumerator.MoveNext();

      var values = new List<Position1D<double>>();
      for (int i = 0; i < 8; i++)
      {
        if (enumerator.Current == null)
          throw new InvalidOperationException($"Unsupported file structure: no data line #{i + 1}.");

        // Substring(1) drops the row label; for example "A 1 2 … 12" leaves twelve tokens, and 8
        // rows give 96 positions in row order.
        string[] splited = enumerator.Current.Substring(1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (splited.Length != 12)
          throw new InvalidOperationException($"Unsupported file structure: number of values in the line #{i + 1} is not valid.");

        // Invariant culture keeps "1.5" parsing the same on any locale; a bad token throws
        // FormatException.
        values.AddRange(splited.Select(s => new Position1D<double>(double.Parse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture))));

        enumerator.MoveNext();
      }

      enumerator.MoveNext();

      return new Matrix1D<double>(values);
    }

    private static SupportedMeasurements BuildSupportedMeasurements() => new SupportedMeasurements(new[]
    {
      new Matrix
      {
        Type = MatrixType.Raw,
        Id = "Raw1",
        Name = "Raw",
        NumericalFormatting = new MatrixNumericalFormatting { Type = MatrixNumericalFormattingType.All, Precision = 0 }
      }
    }, width: 12, height: 8);

    private SupportedMeasurements Measurements { get; } = BuildSupportedMeasurements();
  }
}
