/*
 * Imports a CSV export of multiplex plate signals into one 96-well (12 by 8) container per assay.
 * CheckCompatibility decides whether a path can be read. It requires the file's second line to
 * match a fixed header and, when the import context names measurements, compares them with a
 * single Cartesian layout. Import reads the lines again and groups the data rows by assay, in
 * order of first appearance. It places each row's numeric signal by well and merges default
 * metadata with a run ID taken from the first line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.Msd.csv
{
    public class MsdCsv : MarshalByRefObject, IImportMethodCustom
    {
        private const string FileExtension = @".csv";
        private const int HeaderRowZIndex = 1;
        private const string Headers = @"Sample,Assay,Well,Dilution,Concentration,Signal,Mean,CV,Calc. Concentration,Calc. Conc. Mean,Calc. Conc. CV";
        private const int AssayColumnZIndex = 1;
        private const int WellColumnZIndex = 2;
        private const int SignalColumnZIndex = 5;
        private const int LayoutHeight = 8;
        private const int LayoutWidth = 12;
        private static readonly SupportedMeasurements _actualMeasurements = new SupportedMeasurements(new[] { new assayMatrix { Id = @"Raw1", Type = assayMatrixType.Cartesian }, }, LayoutWidth, LayoutHeight, false, false);

        public string Name { get; } = @"MsdCsv";

        public bool CheckCompatibility(string path, ImportContext context)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path) || !path.EndsWith(FileExtension, StringComparison.OrdinalIgnoreCase))
                return false;
            try
            {
                var lines = File.ReadAllLines(path);
                // A file needs at least two lines, and the header comparison is exact and ordinal,
                // so any change in case, spacing or column order rejects it.
                if (lines.Length <= HeaderRowZIndex || !string.Equals(lines[HeaderRowZIndex], Headers))
                    return false;

                // by convention, a file is compatible unless specific platemaps are provided
                if (context?.Measurements == null)
                    return true;

                var result = context.Measurements.Compare(_actualMeasurements);
                if (result.AreEqual)
                    return true;
                // A layout mismatch is reported by throwing rather than by returning false, so the
                // caller receives the comparison's error message.
                throw new MeasurementsIncompatibleException(result.ErrorMessage, _actualMeasurements, Name);
            }
            catch (MeasurementsIncompatibleException)
            {
                // Rethrown so the general catch below does not turn a layout mismatch into a plain
                // false.
                throw;
            }
            catch (Exception exception)
            {
                Logger.Write.Warn($@"{Name} import method was unable to read file: {path}.", exception);
                return false;
            }
        }

        public CustomImportResult Import(string path)
        {
            var lines = File.ReadAllLines(path);
            var assayPlates1 = ImportData(lines);
            // Containers follow the same order as assayIds, so index i in one matches index i in
            // the other.
            var data = new Containers<double>(assayPlates1.Select(pair => pair.Value), null);
            var assayIds = assayPlates1.Select(pair => pair.Key).ToArray();
            var metaDataDefaults = MetaDataHelper.GetDefaultMetaData(path);
            var metaDataImported = ImportMetadata(lines);
            var metaData = metaDataDefaults.Union(metaDataImported);
            var rawData = String.Join(Environment.NewLine, lines);
            var measurements = new SupportedMeasurements(new[] { new assayMatrix { Type = assayMatrixType.Cartesian }, }, 12, 8, true, false);
            return new CustomImportResult(metaData, rawData, data, assayIds, measurements, @"Parse CSV file and import multiplex signal data.");
        }

        private List<KeyValuePair<string, Container<double>>> ImportData(string[] lines)
        {
            // Skipping two lines drops the run-ID line and the header. A row with fewer than six
            // comma-separated fields throws when its signal column is read.
            var assayPlates = lines.Skip(2).Select(line => line.Split(',')).GroupBy(
                row => row[AssayColumnZIndex],
                row => new
                {
                    Well = row[WellColumnZIndex],
                    Signal = row[SignalColumnZIndex]
                });
            var assayPlates1 = new List<KeyValuePair<string, Container<double>>>();
            foreach (var assayPlate in assayPlates)
            {
                // Slots for wells that never receive a signal stay null and become empty positions
                // further down.
                var analyteMatrix = new double[12 * 8][];
                foreach (var assayWellSignal in assayPlate)
                {
                    var signal = assayWellSignal.Signal;
                    double signalValue;
                    if (!double.TryParse(signal, NumberStyles.Float, CultureInfo.InvariantCulture, out signalValue))
                    {
                        Logger.Write.Error($@"{signal} is not numerical value.");
                        // A non-numeric signal is logged and dropped, leaving that well empty
                        // rather than failing the import.
                        continue;
                    }
                    // Strips the padding zero from wells such as "B05", giving "B5".
                    var well = Regex.IsMatch(assayWellSignal.Well, @"[A-Z]0[1-9]") ? assayWellSignal.Well.Replace(@"0",@"") : assayWellSignal.Well;
                    // Subtracting one turns the 1-based position number into an array index. If a
                    // well repeats within an assay, the later row overwrites it.
                    var wellIndex = PositionHelpers.ToPositionNum(well, LayoutWidth, LayoutHeight) - 1;
                    analyteMatrix[wellIndex] = new[] { signalValue };
                }
                var container = new Container<double>(new Matrix1D<double>(analyteMatrix.Select(p => new Position1D<double>(p ?? new double[] { }))));
                assayPlates1.Add(new KeyValuePair<string, Container<double>>(assayPlate.Key, container));
            }
            return assayPlates1;
        }

        private IEnumerable<MetaData> ImportMetadata(string[] lines)
        {
            // The whole first line is stored verbatim as the run ID, with no parsing.
            return new List<MetaData>
                   {
                       new MetaData(@"Run ID", @"RunID", lines[0]),
                   };
        }
    }
}
