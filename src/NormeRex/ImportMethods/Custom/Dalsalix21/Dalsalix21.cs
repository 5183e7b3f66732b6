using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;
using Container = NormeRex.Data.Pmc.Container<double>;
using Containers = NormeRex.Data.Pmc.Containers<double>;
using Matrix = NormeRex.Data.Xml.Matrix;

namespace NormeRex.ImportMethods.Custom.Dalsalix21
{   
    /// <summary>
    /// An import method for CSV exports of Dalsalix data.
    /// </summary>
    public class Dalsalix21 : MarshalByRefObject, IImportMethodCustom
    {
        public string Name => "Dalsalix21";


        private const string FileExtension = ".csv";
        private static readonly SupportedMeasurements _actualMeasurements =
            new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Type = MatrixType.Raw } }, LayoutWidth, LayoutHeight);
        private const int LayoutHeight = 8;
        private const int LayoutWidth = 12;
        private const string ImportProgramName = "Dalsalix";

        private string[] _lines;
        private int _medianBlockStartIndex;
        private string[] _analyteNames;
        private string _dateType;

        public bool CheckCompatibility(IImportFile file, IImportContext context)
        {
            try
            {
                // Validation runs TrySetupLines, which fills the cached lines and analyte names
                // that Import reuses.
                return GetValidator().Validate(file, context);
            }
            catch (MeasurementsIncompatibleException)
            {
                // An incompatible-measurements error is passed on to the caller, while any other
                // failure, such as a short or malformed file, only means "not compatible".
                throw;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public ICustomImportResult Import(IImportFile file, IImportContext context)
        {
            // Lines cached by a prior compatibility check are reused; the file is read here only
            // if none exist yet.
            if (_lines == null)
            {
                var setupResult = TrySetupLines(file, context);

                if (!setupResult.IsSuccess)
                {
                    return new CustomImportResult("Input file is not compatible with this import method");
                }
            }

            var metaData = file.GetDefaultMetaData().ToArray();
            var supportedMeasurements = new SupportedMeasurements(new[] { new Matrix() }, LayoutWidth, LayoutHeight, true);

            // The split header "Data Type:,Median" gives index 1, so "Median" becomes the data
            // type label for every container.
            _dateType = SplitLine(_lines[_medianBlockStartIndex])[1];
            var valueDictionary = new Dictionary<int, List<double>>();

            // Start at the second line after the block has started, each block is separated by an empty line
            for (int i = _medianBlockStartIndex + 2; i < _lines.Length && _lines[i] != ""; i++)
            {
                var measurements = SplitLine(_lines[i]);
                // Well positions come back 1-based, so 1 is subtracted; with 12 columns, B1 would
                // map to index 12.
                var wellIndex = WellIdHelpers.ConvertWellIdToPos(measurements[0], LayoutWidth, LayoutHeight) - 1;
                // A well listed twice in the block makes Add throw.
                valueDictionary.Add(wellIndex, new List<double>());

                // 0: WellId, 1: Sample name. 2..n analytes
                for (int j = 0; j < _analyteNames.Length; j++)
                {
                    // Cells that are not numbers become NaN, which later yields an empty point;
                    // the +2 skips the Location and Sample columns.
                    valueDictionary[wellIndex].Add(double.TryParse(measurements[j + 2], out var measurement) ? measurement : double.NaN);
                }
            }

            var containers = CreateContainers(valueDictionary);

            return new CustomImportResult(
                metaData,
                file.GetRaw(),
                containers,
                _analyteNames,
                supportedMeasurements,
                "Parse CSV file and import data"
                );
        }

        private CompatibilityValidator GetValidator() 
            => new CompatibilityValidator(Name, TrySetupLines, true, FileExtension);

        private Containers CreateContainers(Dictionary<int, List<double>> dict)
        {
            var containers = new List<Container>();
            
            // Each block in the file must be loaded into a separate container, 1 for each analyte measured
            for (int analyteIndex = 0; analyteIndex < _analyteNames.Length; analyteIndex++)
            {
                var containerValues = new List<double>();

                for (int y = 0; y < LayoutHeight; y++)
                {
                    for (int x = 0; x < LayoutWidth; x++)
                    {
                        // it is possible for wellId's to be missing, they will still need to be added to the value list through.
                        containerValues.Add(dict.ContainsKey(x + LayoutWidth * y)
                            ? dict[x + LayoutWidth * y][analyteIndex]
                            : double.NaN);
                    }
                }

                containers.Add(CreateContainer(containerValues));
            }

            return new Containers(containers, new[] {_dateType }.ToList());
        }

        private Container CreateContainer(List<double> values)
        {
            var rows = new Matrix1D<double>(
                values.Select(x =>
                {
                    var position = new Position1D<double>(Enumerable.Empty<double>())
                    {
                        double.IsNaN(x) ? Point1D<double>.Empty : new Point1D<double>(x)
                    };

                    return position;
                }));

            return new Container(rows);
        }

        private ContentValidationResult TrySetupLines(IImportFile file, IImportContext importContext)
        {
            // Read the file
            _lines = file.ReadLines().ToArray();

            // First check that the file is actually a CSV export file from Dalsalix, this would be in line 1
            if (!_lines[0].Contains(ImportProgramName))
            {
                return ContentValidationResult.Failed();
            }

            // Data is loaded in separate blocks, find where the Median block starts, this has the line data "Data Type:,Median"
            _medianBlockStartIndex = _lines.IndexWhere((string x) => x == "Data Type:,Median");

            if (_medianBlockStartIndex == -1)
            {
                return ContentValidationResult.Failed();
            }

            // The line after the block starts holds the column titles, and Analyte Names are placed between the 2nd and 2nd Last column Titles
            
            var analyteLineArray = SplitLine(_lines[_medianBlockStartIndex + 1]);
            if (analyteLineArray[0] != "Location" 
                || analyteLineArray[1] != " Sample" 
                || analyteLineArray[analyteLineArray.Length - 2] != "Total Events")
            {
                return ContentValidationResult.Failed();
            }

            var analyteList = new List<string>();
            // The last two columns, "Total Events" and the one after it, are not analytes; with
            // six columns, only indexes 2 and 3 are analytes.
            for (int i = 2; i < analyteLineArray.Length - 2; i++)
            {
                analyteList.Add(analyteLineArray[i]);
            }

            _analyteNames = analyteList.ToArray();
            return ContentValidationResult.Success(_actualMeasurements);
        }

        private static string[] SplitLine(string line)
        {
            // Empty entries are kept, so a blank cell keeps its column position.
            return line.Split(',').Select(x => x.Trim('"')).ToArray();
        }
    }
}
