/*
 * Turns a parameter table definition into what the series table editor shows: column types,
 * labels, number formatting, series options, row values and row counts. Row values come from an
 * arithmetic sequence or, when no sequence is set, from a delimited text blob. The sequence values
 * go through RightColumnDataManager, with CalculateValueFromSequenceValue as the per-row
 * transform. GetCorrectNumRowsForPlate calls GetIsPaginationAllowed first and falls back to
 * GetCorrectNumRows. All three take the sample type id from GetAssociatedSampleTypeId unless an
 * override above zero is passed. Most choices depend on the optional DataType, and a null DataType
 * gets its own default in each method.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.SeriesTableEditor.Common;
using NormeRex.Desktop.SeriesTableEditor.Common.Helpers;

namespace NormeRex.Desktop.Shared
{
    public static class ParamTableDetailsExtensions
    {
        /// <summary>
        /// Any DataType value at all, even one not named elsewhere in this class, makes the right
        /// column numeric; only a null DataType gives a string column.
        /// </summary>
        public static RightColumnType GetRightColumnType(this ParamTableDetails details)
        {
            if (!details.DataType.HasValue)
                return RightColumnType.String;
            return RightColumnType.Numeric;
        }

        /// <summary>
        /// Only dilution-style tables allow repeats. BuildSequence uses this to decide whether
        /// SeriesRepeatDefault is passed as the repeat count or replaced by 0.
        /// </summary>
        public static bool GetEnableRepeat(this ParamTableDetails details)
        {
            if (details.DataType != null)
                switch (details.DataType)
                {
                    case assaySectionParamTableDataType.DilutionFactor:
                    case assaySectionParamTableDataType.RelDiluteDose:
                        return true;
                }
            return false;
        }

        /// <summary>
        /// Returns an empty string for a null DataType and for any type not listed, so callers get
        /// a label they can display without a null check.
        /// </summary>
        public static string GetTableValueName(this ParamTableDetails details)
        {
            if (details.DataType != null)
                switch (details.DataType)
                {
                    case assaySectionParamTableDataType.DilutionFactor:
                        return "Dilution Factor";
                    case assaySectionParamTableDataType.RelDiluteDose:
                        return "Relative Dose Dilution";
                    case assaySectionParamTableDataType.InputConcentration:
                        return "Concentration";
                    case assaySectionParamTableDataType.DoseResponseLevel:
                        return "Dose";
                }
            return String.Empty;
        }

        public static NumberFormatting GetNumberFormatting(this ParamTableDetails details)
        {
            return NumberFormatting.Decimal;
        }

        /// <summary>
        /// Dilution factors are shown with zero decimals, while concentration, relative dilution
        /// and dose values get five decimals. The format itself is always Decimal.
        /// </summary>
        public static int GetNumberFormattingPrecision(this ParamTableDetails details)
        {
            if (details.DataType != null)
                switch (details.DataType)
                {
                    case assaySectionParamTableDataType.InputConcentration:
                    case assaySectionParamTableDataType.RelDiluteDose:
                    case assaySectionParamTableDataType.DoseResponseLevel:
                        return 5;
                }
            return 0;
        }

        /// <summary>
        /// Sequence-based tables generate numRows values from DataBase through the sequence
        /// formula; tables without a sequence split their stored Data text instead. Each generated
        /// tuple carries a number and its formatted text. In the numeric branch the number is
        /// written out in full invariant form rather than at the display precision.
        /// </summary>
        public static string[] BuildSequence(this ParamTableDetails details, int numRows)
        {
            string[] result;
            if (details.Sequence != null)
            {
                // The base value is turned into text with the invariant culture so that the
                // decimal separator does not depend on the user's locale.
                var databaseValue = details.Sequence.DataBase.ToString(CultureInfo.InvariantCulture);
                var rightColumnType = details.GetRightColumnType();
                if (rightColumnType == RightColumnType.String)
                    result =
                        RightColumnDataManager.GetRightColumnValuesForStringSequence(
                            details.Sequence.NameBase, databaseValue,
                            data => CalculateValueFromSequenceValue(data, details.Sequence),
                            details.GetEnableRepeat() ? details.SeriesRepeatDefault : 0, numRows,
                            details.GetNumberFormatting(), details.GetNumberFormattingPrecision(), false).Select(
                                tuple =>
                                rightColumnType == RightColumnType.Numeric
                                    ? NumericInputHelper.FormatNumberInvariantFull(tuple.Item1)
                                    : tuple.Item2).ToArray();
                else
                    result =
                        RightColumnDataManager.GetRightColumnValuesForNumericSequence(
                            databaseValue,
                            data => CalculateValueFromSequenceValue(data, details.Sequence),
                            details.GetEnableRepeat() ? details.SeriesRepeatDefault : 0, numRows,
                            details.GetNumberFormatting(), details.GetNumberFormattingPrecision(), false).Select(
                                tuple =>
                                rightColumnType == RightColumnType.Numeric
                                    ? NumericInputHelper.FormatNumberInvariantFull(tuple.Item1)
                                    : tuple.Item2).ToArray();
            }
            else
            {
                // Stored data may be shorter than numRows, in which case the trailing entries of
                // the returned array stay null.
                result = BuildSequenceFromDataBlob(details.Data, numRows);
            }
            return result;
        }

        /// <summary>
        /// Splits on commas, spaces, CR, LF and the literal text "&amp;#xA;", dropping empty
        /// entries, and then fits the result to numRows. For example, "1, 2,3" with numRows 5 gives
        /// ["1","2","3",null,null]. A null blob gives an array of numRows nulls.
        /// </summary>
        private static string[] BuildSequenceFromDataBlob(string data, int numRows)
        {
            var lines = (data ?? "").Split(new[] {",", "&#xA;", " ", "\n", "\r"},
                                           StringSplitOptions.RemoveEmptyEntries);
            var sequence = new string[numRows];
            Array.Copy(lines, 0, sequence, 0, Math.Min(lines.Length, sequence.Length));
            return sequence;
        }

        /// <summary>
        /// Computes input * Factor / Divisor + Increment in decimal arithmetic to avoid binary
        /// rounding drift. For example, input 2, factor 3, divisor 2 and increment 1 gives 2*3/2+1
        /// = 4. A divisor within 1e-8 of zero is treated as 1, so an unset divisor does not divide
        /// by zero. Inputs outside the decimal range make the conversion throw OverflowException.
        /// </summary>
        private static double CalculateValueFromSequenceValue(double input, ParamTableSequence sequence)
        {
            var factor = (decimal) sequence.Factor;
            var increment = (decimal) sequence.Increment;
            var divisor = (decimal) (Math.Abs(sequence.Divisor) < 0.00000001 ? 1.0f : sequence.Divisor);

            return Decimal.ToDouble((new decimal(input)*factor)/divisor + increment);
        }


        /// <summary>
        /// Returns the stored NumRows when there is no layout or no containers, and also when the
        /// layout yields zero rows. With plex containers, only container 0 is consulted.
        /// </summary>
        public static int GetCorrectNumRows(this ParamTableDetails details, Layout layout, Containers<double> containers,
                                            bool usePlexContainers, int sampleTypeIdOverride = 0)
        {
            if (layout == null || containers == null)
                return details.NumRows;

            var numRows = 0;
            // An override above zero replaces the sample type id derived from the table
            // definition.
            var sampleId = sampleTypeIdOverride > 0 ? sampleTypeIdOverride : details.GetAssociatedSampleTypeId();

            var sampleType = layout.GetSampleType(sampleId);
            var isControl = sampleType?.GetSampleTypeInherentTypeOrDefault() ==
                            InherentType.Control;

            if (usePlexContainers)
            {
                numRows = layout.GetCorrespondingContainer(0)
                    .CalculateNumRowsForPlate(sampleId, details.RowCountMeaning);
                return numRows;
            }

            if (details.DataType == assaySectionParamTableDataType.DoseResponseLevel)
            {
                // there is no number of rows for summation group.
                // there is only one summation group.
                // Note that when evoke AssayItem.GenerateManualLayout(IEnumerable<ParamTable> paramTableDefs) to generate a manual layout,
                // it only includes DoseResponseLevel in the paramTableDefs.
                // Therefore here when you pass in an paramTableDef other than DoseResponseLevel, you are actually in Nesting scenario, and
                // you don't need to calculate #rows for summation group; you may need to calculate numRows for any child group.
                numRows = layout.LayoutCommonNumReplicatesType(sampleId);
                // A negative replicate count from the layout is reported as zero rows, not as the
                // stored default.
                if (numRows < 0)
                    return 0;
            }
            else
                if (isControl)
                {
                    //for controls
                    //we need to find the first container with rows for this name ..and return that row count
                    //because controls can be positioned different
                    for (var i = 0; i < containers.Count; i++)
                    {
                        // Controls take the count from the first container that has any rows. For
                        // per-container counts of 0, 3 and 4 the result is 3, where a non-control
                        // sample would get 7.
                        numRows = layout.GetCorrespondingContainer(i)
                            .CalculateNumRowsForPlate(sampleId, details.RowCountMeaning);
                        if (numRows > 0)
                            break;
                    }
                }
                else
                {
                    // Non-control samples add up the rows of every container. For counts 3, 0 and
                    // 4 this gives 7.
                    for (var i = 0; i < containers.Count; i++)
                        numRows += layout.GetCorrespondingContainer(i)
                            .CalculateNumRowsForPlate(sampleId, details.RowCountMeaning);
                }

            // Zero means the layout had nothing for this sample type, so the table keeps its
            // configured row count.
            return numRows == 0 ? details.NumRows : numRows;
        }

        /// <summary>
        /// If a serial table is paginated, the number of rows in table is equal to the number of items on a plate.
        /// If a serial table is not paginated, the number of rows in the table is the total unique sample items in all plate.
        /// Combined group data param table's pagination is always off.
        /// Plex container's results are all combined values.
        /// </summary>
        public static bool GetIsPaginationAllowed(this ParamTableDetails details, Layout layout,
                                                  Containers<double> containers, bool usePlexContainers,
                                                  int sampleTypeIdOverride = 0)
        {
            // Without layout data the table is shown unpaginated.
            if (layout == null || containers == null)
                return false;
            // Dose response tables and plex container results are never paginated.
            if (usePlexContainers ||
                details.DataType == assaySectionParamTableDataType.DoseResponseLevel)
                return false;
            var sampleId = sampleTypeIdOverride > 0 ? sampleTypeIdOverride : details.GetAssociatedSampleTypeId();
            var sampleType = layout.GetSampleType(sampleId);
            var isControl = sampleType?.GetSampleTypeInherentTypeOrDefault() ==
                            InherentType.Control;
            // Controls are not paginated, matching GetCorrectNumRows, which takes a single
            // container's count for them.
            if (isControl)
                return false;
            return true;
        }

        /// <summary>
        /// For plate layout
        /// </summary>
        public static int GetCorrectNumRowsForPlate(this ParamTableDetails details, int zContainerIndex,
                                                    Layout layout, Containers<double> containers, bool usePlexContainers,
                                                    int sampleTypeIdOverride = 0)
        {
            // Tables that cannot paginate use the count across all containers instead of the one
            // at zContainerIndex.
            if (!details.GetIsPaginationAllowed(layout, containers, usePlexContainers, sampleTypeIdOverride))
                return details.GetCorrectNumRows(layout, containers, usePlexContainers, sampleTypeIdOverride);

            var sampleId = sampleTypeIdOverride > 0 ? sampleTypeIdOverride : details.GetAssociatedSampleTypeId();

            var zContainer = layout.GetCorrespondingContainer(zContainerIndex);
            // When pagination is allowed, the row count covers only the container being shown.
            var numRows = zContainer.CalculateNumRowsForPlate(sampleId, details.RowCountMeaning);

            return numRows;
        }

        /// <summary>
        /// GroupCount counts distinct groups of the sample type. Every other meaning uses the
        /// largest replicate count among those groups.
        /// </summary>
        private static int CalculateNumRowsForPlate(this Container container, int sampleId, LayoutRowCountMeaning meaning)
        {
            if (meaning != LayoutRowCountMeaning.GroupCount)
                return container.MaxGroupReplicatesOfTypeId(sampleId);
            return container.NumGroupsOfTypeId(sampleId);
        }

        public static Color GetAssociatedSampleColor(this ParamTableDetails details, Layout layout)
        {
            // White is the fallback color when there is no layout.
            if (layout == null)
                return Colors.White;
            var id = details.GetAssociatedSampleTypeId();

            return layout.GetSampleTypeColor(id);
        }

        public static string GetAssociatedSampleName(this ParamTableDetails details, Layout layout)
        {
            if (layout == null)
                return null;
            var id = details.GetAssociatedSampleTypeId();

            // Returns null when no sample type in the layout has the associated id.
            return (from item in layout.SampleTypes where item.Id == id select item.Name).FirstOrDefault();
        }

        /// <summary>
        /// A sequence's NameBase takes precedence over the table's own NameBase. A null name
        /// becomes an empty string, so this method never returns null.
        /// </summary>
        public static string BuildLeftColumnData(this ParamTableDetails details)
        {
            var rawData = details.Sequence != null ? details.Sequence.NameBase : details.NameBase;

            if (rawData == null)
                rawData = String.Empty;

            var result = rawData;

            if (String.IsNullOrEmpty(result))
                return "";

            return result;
        }

        public static LeftColumnType GetLeftColumnType(this ParamTableDetails details)
        {
            return LeftColumnType.String;
        }

        /// <summary>
        /// Concentration and dose tables offer replicates only; dilution tables offer both options.
        /// Null or other types offer none.
        /// </summary>
        public static SeriesOptions GetSeriesOptions(this ParamTableDetails details)
        {
            if (details.DataType != null)
                switch (details.DataType)
                {
                    case assaySectionParamTableDataType.InputConcentration:
                    case assaySectionParamTableDataType.DoseResponseLevel:
                        return SeriesOptions.Replicates;

                    case assaySectionParamTableDataType.DilutionFactor:
                    case assaySectionParamTableDataType.RelDiluteDose:
                        return SeriesOptions.Both;
                }

            return SeriesOptions.None;
        }

        /// <summary>
        /// A positive id set on the sequence wins over the DataType mapping. A null DataType yields
        /// 5, while a DataType not listed yields 0.
        /// </summary>
        public static int GetAssociatedSampleTypeId(this ParamTableDetails details)
        {
            if (details.Sequence != null)
            {
                if (details.Sequence.LayoutAssociatedTypeId > 0)
                    return details.Sequence.LayoutAssociatedTypeId;
            }

            if (details.DataType != null)
                switch (details.DataType)
                {
                    case assaySectionParamTableDataType.DilutionFactor:
                    case assaySectionParamTableDataType.RelDiluteDose:
                    case assaySectionParamTableDataType.DoseResponseLevel:
                        return 5;

                    case assaySectionParamTableDataType.InputConcentration:
                        return 2;

                    default:
                        return 0;
                }


            return 5;
        }

        /// <summary>
        /// The padding text used for new rows is chosen from the table's DataType.
        /// </summary>
        public static string[] ExecuteSmartDataResize(this ParamTableDetails details, string[] sourceData, int numRows)
        {
            var defaultValueFormat = GetFormatFromDataType(details);

            return ExecuteSmartDataResize(sourceData, defaultValueFormat, numRows);
        }

        /// <summary>
        /// Truncates or pads sourceData to exactly numRows entries. Padded entries are
        /// String.Format(defaultValueFormat, rowNumber), where rowNumber is 1-based. For example, 3
        /// source values, numRows 5 and the format "Unknown{0}" give "Unknown4" and "Unknown5" as
        /// the last two entries. Formats without a placeholder repeat the same text.
        /// </summary>
        public static string[] ExecuteSmartDataResize(this string[] sourceData, string defaultValueFormat, int numRows)
        {
            if (sourceData == null)
                throw new ArgumentNullException("sourceData");

            string[] result;
            result = new string[numRows];
            if (numRows <= sourceData.Length)
                Array.Copy(sourceData, 0, result, 0, numRows);
            else
            {
                Array.Copy(sourceData, 0, result, 0, sourceData.Length);

                for (var i = sourceData.Length; i < numRows; i++)
                    result[i] = String.Format(defaultValueFormat, i + 1);
            }

            return result;
        }

        /// <summary>
        /// A null DataType gets a format that numbers each padded row. Listed types get a constant
        /// "1", and any other type gets an empty string.
        /// </summary>
        private static string GetFormatFromDataType(ParamTableDetails details)
        {
            if (details.DataType != null)
                switch (details.DataType)
                {
                    case assaySectionParamTableDataType.DilutionFactor:
                    case assaySectionParamTableDataType.RelDiluteDose:
                        return "1";
                    case assaySectionParamTableDataType.InputConcentration:
                    case assaySectionParamTableDataType.DoseResponseLevel:
                        return "1";
                    default:
                        return "";
                }

            return "Unknown{0}";
        }

        /// <summary>
        /// Builds a fixed table that labels samples by ID. Its sequence starts at 1 and steps by 1
        /// with the name base "Unknown", and it is tied to sample type id 5 through
        /// LayoutAssociatedTypeId.
        /// </summary>
        public static ParamTableDetails GenerateSampleIDsParamTableDetails()
        {
            // changing id could affect security. don't change this id.
            return new ParamTableDetails
                       {
                           Id = "EEF40E99-7651-4941-BB2E-142EA39CE1E6",
                           NameTitle = "Sample",
                           DataTitle = "ID",

                           TransNum = 0,

                           Sequence = new ParamTableSequence
                                          {
                                              DataBase = 1,
                                              Factor = 1,
                                              Increment = 1,
                                              LayoutAssociatedTypeId = 5,
                                              //this SampleType id==5 is likely "Unknown" sample type
                                              NameBase = "Unknown"
                                          }
                       };
        }

        /// <summary>
        /// In param table, if datatype == DoseResponseLevel, then the Rows are concentration levels, and columns are replicates,
        /// therefore the row count is the max replicate every column contains items.  For example if the layout has
        /// 3 replicates, the levels 4 row will contain data with 5, 4, 3 replicates, then row 4 will have 5 Rows.
        /// Otherwise, the #rows is the #unique groups
        /// </summary>
        public static LayoutRowCountMeaning GetGroupMeaning(this ParamTableDetails details)
        {
            // Only DoseResponseLevel tables count rows by replicate index; every other DataType,
            // and a null one, counts groups.
            if (details.DataType != null)
                switch (details.DataType)
                {
                    case assaySectionParamTableDataType.DoseResponseLevel:
                        return LayoutRowCountMeaning.ReplicateIndex;
                }

            return LayoutRowCountMeaning.GroupCount;
        }
    }
}
