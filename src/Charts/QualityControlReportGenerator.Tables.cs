/*
 * Builds the Data.Xml GroupTable elements of a quality-control report for one set of observations:
 * observation lists, rule outcomes, expression evaluations and a one-row summary. Every table
 * takes its sheet name from the settings and the style's observations arrangement.
 * Style.UseFixedTableFormatting sets the column merges, so that observation, rule and evaluation
 * headers and the summary row span the same width: 11 columns when fixed and 4 otherwise. Numbers
 * are formatted through GetTextForObservationCellColumnForPack, using the settings' numerical
 * formatting. Rows are coloured with ColorIfFailed or left without a back colour, based on a
 * boolean passed to GetBackColourForRow.
 */
#region Using Directives

using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.QualityControl;
using NormeRex.QualityControl.Reports;

using System;
using System.Collections.Generic;
using System.Linq;

using Data = NormeRex.Data;

#endregion

namespace Charts
{
    /// <summary>
    /// Holds only read-only state set in the constructor, so each call builds fresh table objects
    /// and calls do not depend on order.
    /// </summary>
    internal class ReportTableBuilder : IReportElementFactory
    {
        // Constants
        private const String StringDateTimeDisplayFormat = "yyyy-MM-dd / HH:mm:ss";
        private const String ColorIfFailed = "Yellow"; // as a named color
        private const String ConstantResult = "Result";

        // ReadOnly instance fields
        private readonly ReportStyle ReportStyle;
        private readonly Data.Xml.ObservationSettings ObservationSettings;
        private readonly Data.Xml.ObservationSettingsNumericalFormatting ObservationSettingsNumericalFormatting;

        public ReportTableBuilder( ReportStyle style, Data.Xml.ObservationSettings settings )
        {
            // A null style or settings fails here rather than later when a table is built, so
            // every member below can read both without null checks.
            this.ReportStyle = style ?? throw new ArgumentNullException( nameof( style ) );
            this.ObservationSettings = settings ?? throw new ArgumentNullException( nameof( settings ) );
            // When the settings carry no NumericalFormatting, a default-constructed instance is
            // used, so number formatting never sees null.
            this.ObservationSettingsNumericalFormatting = settings.NumericalFormatting ?? new Data.Xml.ObservationSettingsNumericalFormatting();
        }

        #region Private properties

        /// <summary>
        /// These aliases only rename the constructor-set fields. ObservationsName may be null, and
        /// the table builders handle that in their own way.
        /// </summary>
        private ReportStyle Style => this.ReportStyle;

        private Data.Xml.ObservationSettings Settings => this.ObservationSettings;

        private String ObservationsName => Settings.Name;

        private Data.Xml.ObservationSettingsNumericalFormatting NumericalFormatting => this.ObservationSettingsNumericalFormatting;

        #endregion

        // ------- REPORT ELEMENTS ------------------------------------------------------------------------------------

        public Data.Xml.BaseReportElement CreateSeriesElement(IReadOnlyList<MeasurementResult> allObservations, IReadOnlyList<int> indicesOfObservationsToInclude)
        {
            // Top list content (observations included)
            bool includeObservation( int i ) => ObservationRowIsToBeIncluded( indicesOfObservationsToInclude, allObservations[i].IsSuccess, i );

            // GetObservationRows is lazy. The includeObservation predicate runs for each row only
            // when GetObservationsTableElement calls ToArray on the rows.
            IEnumerable<Data.Xml.TableRow> tableRowsIncluded = GetObservationRows( allObservations, includeObservation );
            // For a settings name of "Pressure", the table Id becomes
            // "PressureIncludedObservationsTable".
            return GetObservationsTableElement( tableRowsIncluded, "Included", StringHolder.Text );
        }

        public Data.Xml.BaseReportElement CreateValuesElement(IReadOnlyList<MeasurementResult> allObservations)
        {
            // Bottom list content (observations excluded)
            IEnumerable<Data.Xml.TableRow> tableRowsExcluded = GetObservationRows( allObservations, i => true );
            // Every row is passed as included here (i => true). The header's second column reads
            // "Result" because customName takes precedence over the observations name.
            return GetObservationsTableElement( tableRowsExcluded, "Excluded", ConstantResult );
        }

        public Data.Xml.BaseReportElement CreateRowsElement(IEnumerable<ObservationOutcome> ruleResults)
        {
            // A null ObservationsName becomes an empty string in the interpolation, giving the Id
            // "RulesTable".
            var table = GetGroupTableReportElement( $"{this.ObservationsName}RulesTable", true );
            table.Header = GetQCReportRulesTableHeader();
            table.Row = ruleResults.Select( GetRuleResultTableRow ).ToArray();
            return table;
        }

        public Data.Xml.BaseReportElement CreateCellsElement(IEnumerable<EvaluationResult> evaluations)
        {
            var table = GetGroupTableReportElement( $"{this.ObservationsName}EvaluationsTable", true );
            // Evaluations reuse the rules header because both row kinds have the same three cells:
            // result or icon, expression and description.
            table.Header = GetQCReportRulesTableHeader();
            table.Row = GetExpressionEvaluationTableRows( evaluations ).ToArray();
            return table;
        }

        public Data.Xml.BaseReportElement CreateResultElement(ObservationResult observationResult)
        {
            var table = GetGroupTableReportElement( $"{this.ObservationsName}ObservationsSummary", false );
            // The summary table has no header. Its single row spans the full table width through
            // merge-left cells.
            table.Row = new Data.Xml.TableRow[1] { GetObservationResultInformationTableRow( observationResult )};
            return table;
        }

        // ------- HELPER METHODS -------------------------------------------------------------------------------------

        // Shared attributes...
        private Data.Xml.GroupTable GetGroupTableReportElement(String id, bool borderRequired)
        {
            // AutoFitColumns is always false here. Only GetObservationsTableElement lets Style
            // turn column auto-fit on.
            var table = new Data.Xml.GroupTable
                        {
                            Id = id,
                            RepOrientationSpecified = true,
                            RepOrientation = RepOrientation.Portrait,
                            AutoFitColumns = false,
                            DisplayTableBorderSpecified = true,
                            DisplayTableBorder = borderRequired,
                            SheetName = GetSheetName(),
                        };
            return table;
        }

        private Data.Xml.BaseReportElement GetObservationsTableElement(IEnumerable<Data.Xml.TableRow> rows,
                                                                       String addOnKey,
                                                                       String customName = null)
        {
            // Falls back to "Result" when the settings have no name. The fallback is used for both
            // the Id and the default header text.
            string observationsName = this.ObservationsName ?? ConstantResult;

            var includeTable = new Data.Xml.GroupTable()
                               {
                                   Id = $"{observationsName}{addOnKey}ObservationsTable",
                                   Row = rows.ToArray(),
                                   RepOrientationSpecified = true,
                                   RepOrientation = RepOrientation.Portrait,
                                   Header = GetQCReportTableHeader( customName ?? observationsName ),
                                   DisplayTableBorderSpecified = true,
                                   DisplayTableBorder = true,
                                   AutoFitSpecified = true,
                                   AutoFit = AutoFitBehavior.AutoFitToContents,
                                   AutoFitColumns = !Style.UseFixedTableFormatting,
                                   RowSpacingAfterSpecified = true,
                                   RowSpacingAfter = 1,
                                   SheetName = GetSheetName(),
                               };
            return includeTable;
        }

        private String GetSheetName()
        {
            // Evaluated again for each table, so every table built by one builder lands on the
            // sheet named for the same arrangement.
            return Settings.GetSheetName( Style.ObservationsArrangement );
        }

        private IEnumerable<Data.Xml.TableRow> GetObservationRows(IReadOnlyList<MeasurementResult> allObservations, Func<int, bool> includeObservation)
        {
            // Rows come out newest-last-first, but i is still the position in allObservations.
            // Index labels and the include predicate therefore refer to the original order, not
            // the row's place in the table.
            for( int i = allObservations.Count - 1; i >= 0; i-- ) // reverse order
            {
                yield return GetObservationRow( allObservations[i], i, includeObservation( i ) );
            }
        }

        private Data.Xml.TableRow GetObservationRow(MeasurementResult observation, int observationIndex, bool includeThisObservation)
        {
            // Four cells match the four-column observation header. All cells in a row are bold
            // when the observation is current.
            var row = new Data.Xml.TableRow()
                      {
                          Col = new List<Data.Xml.TableCell>()
                              {
                                  CreateTableCellWithText( GetIndexLabel( observation, observationIndex ), observation.IsCurrent ),
                                  CreateTableCellWithText( GetFileInformation( observation ), observation.IsCurrent ),
                                  CreateTableCellWithText( observation.Timestamp.ToString( StringDateTimeDisplayFormat ), observation.IsCurrent ),
                                  CreateTableCellWithText( observation.Name, observation.IsCurrent )
                              }.ToArray(),
                          BackColour = GetBackColourForRow( !includeThisObservation )
                      };
            return row;
        }

        private Data.Xml.TableCell CreateTableCellWithText(String text, bool current)
        {
            // BoldSpecified follows Bold, so non-current cells leave the bold attribute unset
            // instead of writing false.
            return new Data.Xml.TableCell()
                   {
                       Text = new String[1] { text },
                       BoldSpecified = current,
                       Bold = current
                   };
        }

        private String GetIndexLabel(MeasurementResult observation, int observationIndex)
        {
            // Labels are one-based. Index 0 succeeding while current gives "1 (Current)". A failed
            // current observation gives only "(Current)", and a failed non-current one gives "-".
            int humanIndex = observationIndex + 1;
            if( observation.IsCurrent )
            {
                if( observation.IsSuccess )
                {
                    return $"{humanIndex} (Current)";
                }
                return "(Current)";
            }

            if( observation.IsSuccess )
            {
                return $"{humanIndex}";
            }
            return "-";
        }

        private String GetFileInformation(MeasurementResult observation)
        {
            // Successful observations show their numeric result in the project's formatting.
            // Failed ones show their error message instead, which may be null.
            if( observation.IsSuccess )
            {
                return GetTextForObservationCellColumnForPack( observation.Result );
            }
            return observation.ErrorMessage;
        }

        private Data.Xml.TableHeader GetQCReportTableHeader(string firstColumn)
        {
            return new Data.Xml.TableHeader()
                   {
                       Col = GetQCReportTableHeaderCells( firstColumn ).ToArray()
                   };
        }

        private IEnumerable<Data.Xml.TableHeaderCell> GetQCReportTableHeaderCells(String firstColumnText)
        {
            // In fixed mode the spans are 2 + 1 + 1 + 7 = 11 columns. Otherwise MergeColumns is
            // unspecified, which gives four single columns matching the four row cells.
            yield return new Data.Xml.TableHeaderCell()
                         {
                             Value = "Observation",
                             MergeColumns = 2,
                             MergeColumnsSpecified = Style.UseFixedTableFormatting
                         };
            // A null header text is written as an empty string.
            yield return new Data.Xml.TableHeaderCell { Value = firstColumnText ?? "" };
            yield return new Data.Xml.TableHeaderCell { Value = "Date"};
            yield return new Data.Xml.TableHeaderCell()
                         {
                             Value = "File",
                             MergeColumns = 7u,
                             MergeColumnsSpecified = Style.UseFixedTableFormatting
                         };
        }

        private bool ObservationRowIsToBeIncluded(IReadOnlyList<int> indicesOfObservationsToInclude, bool observationIsSuccess, int observationIndex)
        {
            // Failed observations are always treated as included. Successful ones are included
            // only if their index is listed. For example, with indices {0, 2}, a successful
            // observation 1 gives false, while a failed observation 3 gives true. Contains is a
            // linear scan of the list, once per row.
            return observationIsSuccess
                 ? indicesOfObservationsToInclude.Contains( observationIndex )
                 : true;
        }

        private Data.Xml.TableHeader GetQCReportRulesTableHeader()
        {
            // Fixed mode spans 2 + 2 + 7 = 11 columns. Otherwise only Description is specified,
            // with 2, giving 1 + 1 + 2 = 4. Both totals match
            // GetObservationResultInformationColumnMergeCount.
            return new Data.Xml.TableHeader()
                   {
                       Col = new Data.Xml.TableHeaderCell[3]
                             {
                                 new Data.Xml.TableHeaderCell
                                 {
                                     Value = ConstantResult,
                                     MergeColumns = 2,
                                     MergeColumnsSpecified = Style.UseFixedTableFormatting
                                 },
                                 new Data.Xml.TableHeaderCell()
                                 {
                                     Value = "Expression",
                                     MergeColumns = 2,
                                     MergeColumnsSpecified = Style.UseFixedTableFormatting
                                 },
                                 new Data.Xml.TableHeaderCell
                                 {
                                     Value = "Description",
                                     MergeColumns = Style.UseFixedTableFormatting ? 7u : 2u,
                                     MergeColumnsSpecified = true,
                                 }
                             },
                   };
        }

        private Data.Xml.TableRow GetRuleResultTableRow(ObservationOutcome result)
        {
            // Only a Pass outcome leaves the row without a back colour. Fail, Error and any other
            // type turn it ColorIfFailed.
            return new Data.Xml.TableRow()
                   {
                       Col = new Data.Xml.TableCell[3]
                             {
                                 GetRuleResultFormattedIconDisplayCell( result.Summary, GetTableCellIconTypeForRuleResult( result.Type ) ),
                                 new Data.Xml.TableCell { Text = new String[1] {result.Expression} },
                                 new Data.Xml.TableCell { Text = new String[1] {result.Description} }
                             },
                       AutoFit = true,
                       BackColour = GetBackColourForRow( result.Type == ObservationResultType.Pass ),
                   };
        }


        private IEnumerable<Data.Xml.TableRow> GetExpressionEvaluationTableRows(IEnumerable<EvaluationResult> evaluations)
        {
            // Lazily projects each evaluation into a three-cell row. CreateCellsElement
            // materializes the rows with ToArray. Rows with an error are coloured ColorIfFailed.
            return evaluations.Select( evaluation =>
                                       new Data.Xml.TableRow()
                                       {
                                           Col = new Data.Xml.TableCell[3]
                                                 {
                                                     GetExpressionEvaluationResultCell( evaluation ),
                                                     new Data.Xml.TableCell { Text = new String[1] { evaluation.Expression }},
                                                     new Data.Xml.TableCell { Text = new String[1] { evaluation.Description }},
                                                 },
                                           AutoFit = true,
                                           BackColour = GetBackColourForRow( !evaluation.HasError )
                                       } );
        }

        private Data.Xml.TableCell GetExpressionEvaluationResultCell(EvaluationResult evaluation)
        {
            // Error rows show the message instead of the number. The text ?? "" below keeps a null
            // message from producing a null cell text.
            String text = evaluation.HasError
                        ? evaluation.ErrorMessage
                        : GetTextForObservationCellColumnForPack( evaluation.Result );
            return new Data.Xml.TableCell()
                   {
                       Text = new String[1] { text ?? "" },
                       WrapText = true
                   };
        }


        private Data.Xml.TableRow GetObservationResultInformationTableRow(ObservationResult observationResult)
        {
            return new Data.Xml.TableRow()
                   {
                       Col = GetObservationResultInformationTableRowCells( observationResult ).ToArray(),
                       AutoFit = true,
                   };
        }

        private IEnumerable<Data.Xml.TableCell> GetObservationResultInformationTableRowCells(ObservationResult observationResult)
        {
            yield return GetRuleResultFormattedIconDisplayCell( observationResult.Summary, GetTableCellIconTypeForRuleResult( observationResult.Type ) );
            // Writes the icon cell and then count - 1 merge-left cells, so the row has 11 cells in
            // fixed mode (1 + 10) and 4 otherwise, matching the header widths above.
            for( int extra = GetObservationResultInformationColumnMergeCount() - 1; extra > 0; extra-- )
            {
                yield return new Data.Xml.TableCell()
                             {
                                 MergeLeftSpecified = true,
                                 MergeLeft = true
                             };
            }
        }

        private int GetObservationResultInformationColumnMergeCount()
        {
            // These counts must stay equal to the header spans, 2 + 1 + 1 + 7 or 2 + 2 + 7, or the
            // summary row will not line up with the other tables.
            return Style.UseFixedTableFormatting ? 11 : 4;
        }

        private Data.Xml.TableCell GetRuleResultFormattedIconDisplayCell(String message, Data.Xml.StockImageType stockImageType)
        {
            return new Data.Xml.TableCell()
                   {
                       Text = new String[1] { " " + message },
                       WrapText = true,
                       StockImageIconSpecified = true,
                       StockImageIcon = stockImageType
                   };
        }

        private Data.Xml.StockImageType GetTableCellIconTypeForRuleResult(ObservationResultType type)
        {
            // Any type not listed, including values added to the enum later, falls to default and
            // shows a cross like Fail.
            switch( type )
            {
                default:
                    return Data.Xml.StockImageType.Cross;

                case ObservationResultType.Pass:
                    return Data.Xml.StockImageType.Tick;

                case ObservationResultType.Fail:
                    return Data.Xml.StockImageType.Cross;

                case ObservationResultType.Error:
                    return Data.Xml.StockImageType.Error;
            }
        }

        private String GetBackColourForRow(bool passed)
        {
            // The parameter is "passed", but callers pass differing conditions: rule Pass, no
            // evaluation error, or the negated include flag.
            return passed
                 ? null       // transparent
                 : ColorIfFailed;  // Yellow
        }

        private String GetTextForObservationCellColumnForPack(Double result)
        {
            // Applies the settings' numerical formatting, converted by ToAssay, with the culture
            // held by CultureInfoHolder. Every numeric cell in these tables shares this one
            // format.
            return DoubleFormatting.Format( result,
                                            this.NumericalFormatting.ToAssay(),
                                            CultureInfoHolder.Culture );
        }

    }
}
