/*
 * Imports CSV plate exports whose second line matches a fixed header exactly, turning each assay
 * into one 96-well signal container. CheckCompatibility runs a validator built on
 * IsFileContentCompatible; an incompatible-measurement exception propagates, and any other
 * exception is logged as a warning and yields false. Import reads the lines once and passes them
 * to ImportData for signals and to ImportMetadata for the run identifier. Containers and location
 * keys are taken from the same list, so they line up by index.
 */
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Pmc;
using System;
using System.Collections.Generic;
using NormeRex.PlugIns.Logging;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.PlugIns.ImportMethod;
using System.Globalization;

namespace NormeRex.ImportMethods.Custom.Msd.csv;

public class MsdCsv : MarshalByRefObject, IImportMethodCustom
   {
   private const string FileExtension = ".csv";
   /// <summary>
   /// The header sits on the second line, and ImportMetadata reads the line above it as the run ID.
   /// </summary>
   private const int HeaderRowZIndex = 1;
   /// <summary>
   /// The comparison is an exact string match, so any change in spacing or column order fails
   /// compatibility.
   /// </summary>
   private const string Headers =
      "Sample,Assay,Well,Dilution,Concentration,Signal,Mean,CV,Calc. Concentration,Calc. Conc. Mean,Calc. Conc. CV";   
   private const int AssayColumnZIndex = 1;
   private const int WellColumnZIndex = 2;
   private const int SignalColumnZIndex = 5;
   private const int LayoutHeight = 8;
   private const int LayoutWidth = 12;
   /// <summary>
   /// These measurements are reported at validation time without plex containers; Import reports
   /// its own set with plex containers enabled.
   /// </summary>
   private static readonly SupportedMeasurements
     _actualMeasurements = new SupportedMeasurements
       (new[] {
               new Data.Xml.Matrix
               {
               Id = "Raw1",
               Type = Data.Xml.MatrixType.Float_and_String
               }
               },
       LayoutWidth, LayoutHeight,
       usePlexContainers: false,
       isRack: false);
   public string Name => "MsdCsv";

   public bool CheckCompatibility(IImportFile file, IImportContext context)
      {
      try
         {
         return GetValidator().Validate(file, context);
         }
      catch (MeasurementsIncompatibleException)
         {
         // Rethrown so an incompatibility reaches the caller instead of being reported as a plain
         // false.
         throw;
         }
      catch (Exception exc)
         {
         context?.Log.Warn(Name + " import method was unable to read file: " + file.Path + ".", exc);
         return false;
         }
      }


   public ICustomImportResult Import(IImportFile file, IImportContext context)
      {
      string[] lines = file.ReadLines().ToArray();
      List<KeyValuePair<string, Container<double>>> data = ImportData(lines, context);
      Containers<double> signalContainers = new(data.Select(pair => pair.Value));
      string[] locations = data.Select(pair => pair.Key).ToArray();
      MetaData[] metaData = file.GetDefaultMetaData().Concat(ImportMetadata(lines)).ToArray();
      string rawFile = string.Join(Environment.NewLine, lines);
      SupportedMeasurements actualMeasurements = new( 
                new[] {
               new Data.Xml.Matrix
               {
               Type = Data.Xml.MatrixType.Float_and_String
               }
                  },
      LayoutWidth, LayoutHeight,
      usePlexContainers: true,
      isRack: false
      
      );

      return new CustomImportResult(
         metaData,
         rawFile,
         signalContainers,
         locations,
         actualMeasurements,
         "Parse CSV file and import multiplex signal data.");
      }

   private CompatibilityValidator GetValidator() => new CompatibilityValidator(
       Name, new ContentValidator(IsFileContentCompatible),
       requiredMultiplex: true, FileExtension
       );

   private ContentValidationResult IsFileContentCompatible(IImportFile file,IImportContext importContext)
      {
      string[] lines = file.ReadLines().ToArray();
      // The length check runs first so that indexing the header line cannot go out of range on a
      // one-line file.
      if (lines.Length <= HeaderRowZIndex || !string.Equals(lines[HeaderRowZIndex], Headers))
         return ContentValidationResult.Failed();
      return ContentValidationResult.Success(_actualMeasurements );

      }

   private List<KeyValuePair<string, Container<double>>> ImportData(string[] lines, IImportContext context)
      {
      IEnumerable<IGrouping<string, (string Well, string Signal)>> dataGroups
        = lines.Skip(2)
          .Select(line => line.Split(','))
          .GroupBy(row => row[AssayColumnZIndex], row => (Well: row[WellColumnZIndex], Signal: row[SignalColumnZIndex]));
      var dataContainers = new List<KeyValuePair<string, Container<double>>>();
      foreach (IGrouping<string, (string Well, string Signal)> group in dataGroups)
         {
         // One slot per well in an 8×12 plate, left null until a signal is parsed for it.
         double[][] data = new double[LayoutHeight * LayoutWidth][];
         foreach ((string Well, string Signal) in group)
            {
            // Invariant culture makes "1.5" parse the same under any locale; an unparsable signal
            // is logged and that well stays empty.
            if (!double.TryParse(Signal, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
               {
               context?.Log.Error(Signal + " is not numerical value.", null);
               }
            else
               {
               // For example, "A01" matches and loses its zeros to become "A1", while "A10" does
               // not match and stays "A10"; the 1-based position is shifted to a 0-based index.
               int wellPosition = PositionHelpers.ToPositionNum((Regex.IsMatch(Well, "[A-Z]0[1-9]") ? Well.Replace("0", "") : Well), LayoutWidth, LayoutHeight) - 1;
               // A later row for the same well overwrites the earlier value.
               data[wellPosition] = [value];
               }
            }
         var signalContainer = new Container<double>(
           new Matrix1D<double>(data.Select(p => new Position1D<double>(p ?? []))));
         dataContainers.Add(new KeyValuePair<string, Container<double>>(group.Key, signalContainer));
         }
      return dataContainers;
      }

   private IEnumerable<MetaData> ImportMetadata(string[] lines)
      {
      return new List<MetaData>
      {
         new MetaData("Run ID", "RunID", lines[HeaderRowZIndex - 1]),
      };
      }

   }
