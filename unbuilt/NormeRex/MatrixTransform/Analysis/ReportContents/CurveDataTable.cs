/*
 * Column-oriented table of standard curve data. Each named column keeps one cell per row, and each
 * cell is a list of doubles so that one row can hold several replicate values. The column set is
 * fixed at construction and looked up by name, and callers must fill every column in the same row
 * order, because reads index by row. Parallel per-row lists hold plate ids, calibrator info, well
 * positions and colour rules. CalculateOtherColumns derives the calculated standard error from the
 * calculated column, so it must run after the calculated values are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using Xml = NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.ReportContents
{
    public class CurveDataTable : IReportContent
    {
        private const string InputMatrixName = "Inputs";
        private const string Star = "*";
        public const string CurveKeysColumn = "CurveKeysColumn";
        public const string IncludeRawColumnId = "IncludeRaw";
        public const string IncludeRawAverageColumnId = "IncludeRawAverage";
        public const string IncludeRawPcvColumnId = "IncludeRawPCV";
        public const string IncludeTransformInputColumnId = "IncludeTransformInput";
        public const string IncludeTransformInputAverageColumnId = "IncludeTransformInputAverage";
        public const string IncludeCalculatedColumnId = "IncludeCalculated";
        public const string IncludeCalculatedPcvColumnId = "IncludeCalculatedPCV";
        public const string IncludeRawStandardErrorRawColumnId = "IncludeRawStandardErrorRaw";
        public const string IncludeCalculatedStandardErrorColumnId = "IncludeCalculatedStandardError";
        public const string IncludePercentAccuracyColumnId = "IncludePercentAccuracy";
        public const string IncludeRawSdColumnId = "IncludeRawSD";
        /// <summary>
        /// These three flags are read only while PrepareList builds the columns, where they set the
        /// default inclusion of the transform input average, calculated PCV and calculated standard
        /// error columns.
        /// </summary>
        private readonly bool _fitToStandardAverage;
        private readonly bool _calculateFromReplicates;
        private readonly bool _includeCalculatedPcvColumn;
        /// <summary>
        /// Lookups always scan for the first column whose Name matches; set membership is not used
        /// to find columns.
        /// </summary>
        private readonly HashSet<Column<double>> _columns;
        /// <summary>
        /// The flag set holds only an IncludeRaw column, so that name is the only one that can
        /// store or return flags per row.
        /// </summary>
        private readonly HashSet<Column<bool>> _flaggedColumns;

        public List<string> DifferentInputMatrixNames { get; set; }

        public bool IncludePositions { get; }

        /// <summary>
        /// The setter is public but the getter is private. GetPositionNames reads the value to
        /// decide whether each position name gets a plate suffix.
        /// </summary>
        public bool ShowPlateIds { private get; set; }

        /// <summary>
        /// PlateIds, Calibrator, Positions and ColorRule start empty and are filled by callers.
        /// Nothing in this class keeps their lengths in step with the column rows.
        /// </summary>
        public List<int> PlateIds { get; }

        public List<SampleInfo> Calibrator { get; }

        public List<List<Position>> Positions { get; }

        public List<ColorRuleTypes> ColorRule { get; }

        public enum ColorRuleTypes
        {
            None,
            Success,
            Fail
        }

        public string Units { get; }
        public bool IsStandardCurveFit { get; }

        /// <summary>
        /// A null list or a single name counts as one source. Two or more names turn on the note
        /// and the starred header.
        /// </summary>
        public bool HasDifferentInputMatricesNames => DifferentInputMatrixNames != null && DifferentInputMatrixNames.Count > 1;

        /// <summary>
        /// Yields at most one note, which lists the input matrix names as CSV. It yields nothing
        /// for a single source.
        /// </summary>
        public IEnumerable<string> GetNotes()
        {
            if (HasDifferentInputMatricesNames)
            {
                yield return $"{Star} {InputMatrixName} - The curve data originated from input matrices: {DifferentInputMatrixNames.ConvertToCsv()}";
            }
        }

        /// <summary>
        /// The header carries the same star and Inputs text as the note from GetNotes ("*Inputs"),
        /// so the note reads as its footnote.
        /// </summary>
        public string TableInputMatrixName => $"{Star}{InputMatrixName}";


        public int TransformNumber { get; set; }
        public int PlateIndex { get; set; }

        public string ID { get; set; }

        #region Constructors & Helpers

        /// <summary>
        /// With the defaults, the transform input average, calculated PCV and calculated standard
        /// error columns start excluded, and every other column starts included.
        /// </summary>
        public CurveDataTable(bool fitToStandardAverage = false,
                              bool calculateFromReplicates = false,
                              bool includeCalculatedPcvColumn = false,
                              bool includePositions = true,
                              String units = "",
                              bool isStandardCurveFit = true)
        {
            _fitToStandardAverage = fitToStandardAverage;
            _calculateFromReplicates = calculateFromReplicates;
            _includeCalculatedPcvColumn = includeCalculatedPcvColumn;
            IsStandardCurveFit = isStandardCurveFit;
            IncludePositions = includePositions;
            Units = units;

            PlateIds = new List<int>();
            Calibrator = new List<SampleInfo>();
            Positions = new List<List<Position>>();
            ColorRule = new List<ColorRuleTypes>();
            // PrepareList reads the three inclusion flags, so they must be assigned before this
            // call.
            _columns = PrepareList<double>();
            _flaggedColumns = PrepareFlaggedNumberColumns();
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when rowIndex is beyond the Positions list.
        /// </summary>
        public List<string> GetPositionNames(int rowIndex) => Positions[rowIndex].Select(x => x.ToString(ShowPlateIds)).ToList();

        /// <summary>
        /// Rebuilds the standard error column from scratch, one cell per calculated cell, so
        /// repeated calls do not duplicate rows. It runs whether or not the standard error column
        /// is included.
        /// </summary>
        public void CalculateOtherColumns()
        {
            if (ColumnContainsData(IncludeCalculatedColumnId))
            {
                ClearColumn(IncludeCalculatedStandardErrorColumnId);
                // First cannot fail here, because ColumnContainsData has just found the column
                // with at least one cell.
                foreach (var cellValues in _columns.First(x => x.Name == IncludeCalculatedColumnId).Cells)
                {
                    // NaN replicates are dropped first, and a cell with no remaining values gets
                    // NaN. For example, [1.0, NaN, 3.0] gives the sample standard error of [1.0,
                    // 3.0].
                    var filteredValues = cellValues.Where(x => !double.IsNaN(x)).ToList();
                    AddCellToColumn(IncludeCalculatedStandardErrorColumnId, filteredValues.Count > 0 ? StatisticHelpers.SampleStandardError(filteredValues) : double.NaN);
                }
            }
        }

        /// <summary>
        /// An unknown column name counts as empty instead of throwing.
        /// </summary>
        private bool ColumnContainsData(string columnName) => (GetColumnOrDefault(columnName)?.Cells.Count ?? 0) > 0;

        public bool ColumnExists(string columnName) => GetColumnOrDefault(columnName) != null;

        /// <summary>
        /// An unknown column name is ignored without error.
        /// </summary>
        public void ChangeColumnInclude(string columnName, bool include)
        {
            var columnOrNull = GetColumnOrDefault(columnName);
            if (columnOrNull != null)
            {
                columnOrNull.IsIncluded = include;
            }
        }

        /// <summary>
        /// An unknown column name reads as not included.
        /// </summary>
        public bool IsColumnIncluded(string columnName) => GetColumnOrDefault(columnName)?.IsIncluded ?? false;

        /// <summary>
        /// Replaces the column's rows with one cell per inner list. With canAdd false the column is
        /// still cleared but nothing is added. An unknown key passes the clear silently and then
        /// throws in AddListToValueList when list has items and canAdd is true.
        /// </summary>
        public void ClearAndAddListToValueList(string key, List<List<double>> list, bool canAdd = true)
        {
            ClearColumn(key);
            foreach (var value in list)
            {
                AddListToValueList(key, value, canAdd);
            }
        }

        /// <summary>
        /// Uses First, so an unknown key throws InvalidOperationException when canAdd is true. With
        /// canAdd false, no lookup happens. The list instance itself is stored, so later changes to
        /// it show up in the table.
        /// </summary>
        public void AddListToValueList(string key, List<double> list, bool canAdd = true)
        {
            if (canAdd)
            {
                _columns.First(x => x.Name == key).Cells.Add(list);
            }
        }

        public void AddListToValueList(string key, double firstValue, bool canAdd = true) => AddListToValueList(key, new List<double> { firstValue }, canAdd);

        /// <summary>
        /// Unlike AddListToValueList, this ignores unknown column names.
        /// </summary>
        public void AddCellToColumn(string columnName, List<double> list) => GetColumnOrDefault(columnName)?.Cells.Add(list);

        public void AddCellToColumn(string columnName, double value) => AddCellToColumn(columnName, new List<double> { value });

        public void ClearColumn(string columnName) => GetColumnOrDefault(columnName)?.Cells.Clear();

        public List<string> GetIncludedColumnNames() => _columns.Where(x => x.IsIncluded).Select(y => y.Name).ToList();

        /// <summary>
        /// An unknown column yields a new empty list. A known column with too few rows throws
        /// ArgumentOutOfRangeException, and for a known column the stored cell itself is returned.
        /// </summary>
        public List<double> GetCell(int rowIndex, string columnName) => GetColumnOrDefault(columnName)?.Cells[rowIndex] ?? new List<double>();

        /// <summary>
        /// Chooses settings by the column's formatting tag: input columns take the input settings,
        /// calculated columns the output settings, and raw columns the raw settings, or the default
        /// when those are null. CurveKeys and PercentAccuracy are tagged None, so they get null, as
        /// do unknown names.
        /// </summary>
        public Xml.NumericalFormatting GetNumberFormatting(string columnName, Xml.NumericalFormatting inputMatrixFormatSettings, Xml.NumericalFormatting outputMatrixFormatSettings, Xml.NumericalFormatting rawMatrixFormatSettings)
        {
            var column = GetColumnOrDefault(columnName);
            if (column == null)
            {
                return null;
            }

            switch (column.MatrixFormatting)
            {
                case MatrixFormatting.Input:
                    return inputMatrixFormatSettings;
                case MatrixFormatting.Output:
                    return outputMatrixFormatSettings;
                case MatrixFormatting.Raw:
                    return rawMatrixFormatSettings ?? FormatHelper.DefaultMatrixNumericalFormatting;
                default:
                    return null;
            }
        }

        /// <summary>
        /// True when any of the five raw-tagged columns (values, average, PCV, SD, raw standard
        /// error) is included. Each starts included.
        /// </summary>
        public bool IsRawColumnsIncluded() => _columns.Where(x => x.MatrixFormatting == MatrixFormatting.Raw).Any(column => column.IsIncluded);

        /// <summary>
        /// Only IncludeRaw exists in the flag set, so other names are dropped without error.
        /// </summary>
        public void AddFlaggedNumberCell(string columnName, List<bool> values) => _flaggedColumns.FirstOrDefault(x => x.Name.Equals(columnName))?.Cells.Add(values);

        /// <summary>
        /// Unknown names give an empty list. A missing row for IncludeRaw throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public List<bool> GetIsCellFlaggedNumber(string columnName, int row) => _flaggedColumns.FirstOrDefault(x => x.Name.Equals(columnName))?.Cells[row] ?? new List<bool>();

        #endregion

        #region Internal Methods for Helping

        private Column<double> GetColumnOrDefault(string columnName) => _columns.FirstOrDefault(x => x.Name.Equals(columnName));

        private HashSet<Column<bool>> PrepareFlaggedNumberColumns()
        {
            return new HashSet<Column<bool>>
            {
                CreateColumn<bool>(IncludeRawColumnId, MatrixFormatting.None),
            };
        }

        /// <summary>
        /// Builds the fixed column set. Only three columns take their inclusion from constructor
        /// flags; the rest start included. The formatting tag set here drives both
        /// GetNumberFormatting and IsRawColumnsIncluded.
        /// </summary>
        private HashSet<Column<T>> PrepareList<T>()
        {
            return new HashSet<Column<T>>
            {
                CreateColumn<T>(CurveKeysColumn, MatrixFormatting.None),
                CreateColumn<T>(IncludeRawColumnId, MatrixFormatting.Raw),
                CreateColumn<T>(IncludeRawAverageColumnId, MatrixFormatting.Raw),
                CreateColumn<T>(IncludeRawPcvColumnId, MatrixFormatting.Raw),
                CreateColumn<T>(IncludeRawSdColumnId, MatrixFormatting.Raw),
                CreateColumn<T>(IncludeTransformInputColumnId, MatrixFormatting.Input),
                CreateColumn<T>(IncludeTransformInputAverageColumnId, MatrixFormatting.Input, _fitToStandardAverage),
                CreateColumn<T>(IncludeCalculatedColumnId, MatrixFormatting.Output),
                CreateColumn<T>(IncludeCalculatedPcvColumnId, MatrixFormatting.Output, _includeCalculatedPcvColumn),
                CreateColumn<T>(IncludeRawStandardErrorRawColumnId, MatrixFormatting.Raw),
                CreateColumn<T>(IncludeCalculatedStandardErrorColumnId, MatrixFormatting.Output, _calculateFromReplicates),
                CreateColumn<T>(IncludePercentAccuracyColumnId, MatrixFormatting.None)
            };
        }

        private static Column<T> CreateColumn<T>(string newColumn, MatrixFormatting formatting = MatrixFormatting.None, bool include = true) => new Column<T>(newColumn, formatting, include);

        /// <summary>
        /// Immutable pair of name and colour, one per row in Calibrator.
        /// </summary>
        public struct SampleInfo
        {
            public string Name { get; }

            public string Colour { get; }

            public SampleInfo(string name, string colour)
            {
                Name = name;
                Colour = colour;
            }
        }

        public struct Position
        {
            public string Location { get; }

            public int Plate { get; }

            public Position(string location, int plate)
            {
                Location = location;
                Plate = plate;
            }

            /// <summary>
            /// For example, ("B3", 1) gives "B3 [Plate 1]" when showPlate is true and "B3" when it
            /// is false.
            /// </summary>
            public string ToString(bool showPlate) => Location + (showPlate ? $@" [Plate {Plate}]" : string.Empty);
        }

        /// <summary>
        /// Selects which number formatting a column uses in GetNumberFormatting. None makes that
        /// method return null.
        /// </summary>
        private enum MatrixFormatting
        {
            None,
            Input,
            Output,
            Raw
        }

        /// <summary>
        /// Cells holds one list per row, so a single row can carry several values such as
        /// replicates.
        /// </summary>
        private class Column<T>
        {
            public string Name { get; }

            public MatrixFormatting MatrixFormatting { get; }

            public bool IsIncluded { get; set; }

            public List<List<T>> Cells { get; }

            public Column(string name, MatrixFormatting matrixFormatting, bool include = true)
            {
                Name = name;
                MatrixFormatting = matrixFormatting;
                IsIncluded = include;
                Cells = new List<List<T>>();
            }

            /// <summary>
            /// The hash uses Name only, while equality stays reference equality, so the set keeps
            /// two separate columns that share a name.
            /// </summary>
            public override int GetHashCode() => Name.GetHashCode();
        }

        #endregion
    }
}
