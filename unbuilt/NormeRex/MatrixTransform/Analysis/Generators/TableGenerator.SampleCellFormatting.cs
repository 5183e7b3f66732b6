/*
 * Builds the cells of a report's sample table from measured matrices and field data, along with a
 * per-matrix conditional formatting list and a reordering of report values by table row.
 * FormatCell is the entry point and dispatches on the matrix type: endpoint data goes to
 * FormatEndpointSample, kinetics, pseudokinetics and ratio go to FormatKineticSample, and field
 * data goes to FormatFieldDataSample. The kinetic paths collect each replicate position's points
 * into XyDataPosition lists. FormatKineticRep then turns each list into a rep, either as one
 * compact "x;y" string or as a list of XY data. The replicate setting of the matrix then decides
 * whether all replicates are kept, only a first one is kept, or differing values are highlighted.
 * These methods read the class's shared layout, custom flag labels and logger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.PointFiles;
using NormeRex.Data.Report;
using NormeRex.Data.TypesManager;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.Analysis.Generators
{
   public partial class TableGenerator : IDisposable
   {
      /// <summary>
      /// Returns the entries of values rearranged to follow the table rows. For each row, the first
      /// position is converted to a position number and one is subtracted. The sample at that
      /// position is looked up, and its index in the container's sample group list selects the
      /// entry from values. For example, if a row's first position gives number 5, pos is 4; if the
      /// sample there is third in layoutSamples, values[2] is appended. values must therefore be
      /// ordered like SampleGroups for that container. A sample not in the list makes IndexOf
      /// return -1, and the indexing then throws.
      /// </summary>
      private List<string> ReorderReportContent(List<string> values, SampleTableData sampleTableData, int zContainerNum)
      {
         var retValue = new List<string>();

         // The plate index is mapped to a container index for the sample groups, while GetSample
         // below receives the plate index unchanged.
         var layoutSamples = _layout.SampleGroups(_layout.GetContainerIndexByPlateIndex(zContainerNum)).ToList();

         foreach (var row in sampleTableData.Rows)
         {
            var pos = row.Positions.First().ToPositionNum(_layout.Width, _layout.Height) - 1;
            var sample = GetSample(zContainerNum, pos);
            var sampleIdx = layoutSamples.IndexOf(sample);
            retValue.Add(values[sampleIdx]);
         }

         return retValue;
      }

      /// <summary>
      /// Replaces any existing list with one entry per included matrix, in the same order, so list
      /// index i always belongs to includedMatrix[i]. Returns the same object it was given,
      /// modified in place.
      /// </summary>
      private SampleTableData AddConditionalFormatting(SampleTableData sampleTableData, List<MatrixInfo> includedMatrix)
      {
         sampleTableData.ConditionalFormattings = new List<MatrixConditionalFormatting>();
         foreach (var matrix in includedMatrix)
         {
            var matrixSetting = matrix.MatrixSetting;
            if (!matrixSetting.ReportContents.ConditionalFormattingSpecified ||
                matrixSetting.ReportContents.ConditionalFormatting ==
                MatrixTransformAnalysisMatrixReportContentsConditionalFormatting.none)
            {
               // A null placeholder keeps the indices aligned when formatting is unspecified or
               // none.
               sampleTableData.ConditionalFormattings.Add(null);
               continue;
            }
            // The enum mapping is lossy: only dataBar maps to dataBar. A border value of none
            // stays none and any other value becomes solid. A fill value of solid stays solid and
            // any other value becomes none. Colours and the min and max values are copied as they
            // are.
            sampleTableData.ConditionalFormattings.Add(new MatrixConditionalFormatting
            {
               ConditionalFormattingSpecified = matrixSetting.ReportContents.ConditionalFormattingSpecified,
               ConditionalFormatting = matrixSetting.ReportContents.ConditionalFormatting ==
                                                           MatrixTransformAnalysisMatrixReportContentsConditionalFormatting.dataBar
                                                               ? ReportGroupTableHeaderColConditionalFormatting.dataBar
                                                               : ReportGroupTableHeaderColConditionalFormatting.none,
               ConditionalFormattingDataBarBorder = matrixSetting.ReportContents.ConditionalFormattingDataBarBorder ==
                                                    MatrixTransformAnalysisMatrixReportContentsConditionalFormattingDataBarBorder.none
                                                                ? ReportGroupTableHeaderColConditionalFormattingDataBarBorder.none
                                                                : ReportGroupTableHeaderColConditionalFormattingDataBarBorder.solid,
               ConditionalFormattingDataBarBorderColour = matrixSetting.ReportContents.ConditionalFormattingDataBarBorderColour,
               ConditionalFormattingDataBarBorderSpecified = matrixSetting.ReportContents.ConditionalFormattingDataBarBorderSpecified,
               ConditionalFormattingDataBarFill = matrixSetting.ReportContents.ConditionalFormattingDataBarFill ==
                                                  MatrixTransformAnalysisMatrixReportContentsConditionalFormattingDataBarFill.solid
                                                             ? ReportGroupTableHeaderColConditionalFormattingDataBarFill.solid
                                                             : ReportGroupTableHeaderColConditionalFormattingDataBarFill.none,
               ConditionalFormattingDataBarFillColour = matrixSetting.ReportContents.ConditionalFormattingDataBarFillColour,
               ConditionalFormattingDataBarFillSpecified = matrixSetting.ReportContents.ConditionalFormattingDataBarFillSpecified,
               ConditionalFormattingDataBarMax = matrixSetting.ReportContents.ConditionalFormattingDataBarMax,
               ConditionalFormattingDataBarMin = matrixSetting.ReportContents.ConditionalFormattingDataBarMin
            });
         }
         return sampleTableData;
      }

      /// <summary>
      /// mtaTableXyData only affects the kinetic-style types. Endpoint data first fetches the
      /// custom flag labels for this sample and matrix key, because the average path needs them. An
      /// unknown type throws ArgumentOutOfRangeException.
      /// </summary>
      private Cell FormatCell(SampleInfo sampleInfo,
                              Containers<double> pmc,
                              int zContainerNum,
                              KeyValuePair<string, MatrixInfo> matrixInfo,
                              MatrixTransformAnalysisReportSampleTableXYData mtaTableXyData = MatrixTransformAnalysisReportSampleTableXYData.tumbPlot)
      {
         switch (matrixInfo.Value.Type)
         {
            case assayMatrixType.endpoint:
               var customFlagLabels = _customFlagLabels.GetLabelsForSample(sampleInfo, _layout, matrixInfo.Key, zContainerNum);
               return FormatEndpointSample(sampleInfo, pmc, zContainerNum, matrixInfo, customFlagLabels);
            case assayMatrixType.kinetics:
            case assayMatrixType.pseudokinetics:
            case assayMatrixType.ratio:
               // Averaging replicates is rejected for every kinetic-style type before any data is
               // read.
               if (matrixInfo.Value.MatrixSetting.ReportContents.SampleTableReplicates == MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.averageToOne )
               {
                  throw new NotImplementedException("SampleTable doesn't support average replicates type for kinetics.");
               }
               return FormatKineticSample(sampleInfo, matrixInfo, pmc, zContainerNum, mtaTableXyData);
            case assayMatrixType.gene:
               throw new NotSupportedException(string.Format("Matrix type '{0}' currently is not supported", matrixInfo.Value.Type));
            case assayMatrixType.field:
               return FormatFieldDataSample(sampleInfo, zContainerNum, matrixInfo);
            default:
               throw new ArgumentOutOfRangeException();
         }
      }

      /// <summary>
      /// Reads the matrix at zContainerNum and the matrix's index in pmc. One-dimensional data is
      /// shown as a series whose X values are point numbers, and two-dimensional data keeps its
      /// stored X values. Any other matrix class throws.
      /// </summary>
      private Cell FormatKineticSample(SampleInfo sampleInfo, KeyValuePair<string, MatrixInfo> matrixInfo, Containers<double> pmc, int zContainerNum, MatrixTransformAnalysisReportSampleTableXYData mtaTableXyData)
      {
         var settings = matrixInfo.Value.MatrixSetting;
         var positions = _layout.Positions(_layout.GetContainerIndexByPlateIndex(zContainerNum), sampleInfo).ToList();
         Cell cell;
         var matrix = pmc[zContainerNum][matrixInfo.Value.Index];
         if (matrix is Matrix1D<double>)
         {
            cell = FormatEndpointPositionsAsKinetic((Matrix1D<double>)matrix, settings, positions, mtaTableXyData);
         }
         else if (matrix is Matrix2D<double>)
         {
            cell = FormatKineticPositions((Matrix2D<double>)matrix, settings, positions, mtaTableXyData);
         }
         else
         {
            throw new NotSupportedException(string.Format("SampleTable generator currently does not support '{0}' matrix.", matrixInfo.Value.Type));
         }

         // Drops the cell, returning null, for matrices whose key starts with "Raw" when every rep
         // is flagged with the NaN string. All is also true for an empty rep list, so a sample
         // with no positions returns null too. Callers must accept a null cell.
         if (cell.Reps.All(x => x.IsFlagged && x.Value == NanString) && matrixInfo.Key.StartsWith("Raw"))
         {
            return null;
         }

         // unmergedFirst reduces the cell to a single rep; every other replicate setting keeps all
         // reps.
         return settings.ReportContents.SampleTableReplicates == MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.unmergedFirst
            ? GetFirstNonFlaggedPosition(cell)
            : cell;
      }

      /// <summary>
      /// Builds one XyDataPosition per replicate position, in layout order. A position without
      /// points gets a single placeholder point with X 1, Y NaN and the point unflagged, and the
      /// whole position is marked flagged. A point without a value keeps its slot with X equal to
      /// its one-based number, Y NaN, and the point flagged.
      /// </summary>
      private Cell FormatKineticPositions(Matrix2D<double> matrix, MatrixSettings settings, List<int> positions, MatrixTransformAnalysisReportSampleTableXYData mtaTableXyData)
      {
         var result = Enumerable.Range(1, positions.Count).Select(_ => new XyDataPosition()).ToList();
         for (var i = 0; i < positions.Count; i++)
         {
            var position = positions[i];
            var position2D = matrix[position];
            if (!position2D.HasPoints)
            {
               result[i].Value.Add(new KineticPoint(1, Double.NaN, false));
               result[i].IsPositionFlagged = true;
            }
            else
            {
               // HasPoints is already true in this branch, so the position flag comes only from
               // IsFlagged.
               result[i].IsPositionFlagged = position2D.HasPoints && position2D.IsFlagged;
               var points = position2D.Select(x => x).ToList();
               for (int numpoint = 0; numpoint < points.Count; numpoint++)
               {
                  var point = points[numpoint];
                  if (!point.HasValue)
                  {
                     var kineticPoint = new KineticPoint(numpoint + 1, Double.NaN, true);
                     result[i].Value.Add(kineticPoint);
                  }
                  else
                  {
                     var kineticPoint = new KineticPoint(point.X, point.Y, point.IsFlagged);
                     result[i].Value.Add(kineticPoint);
                  }
               }
            }
         }

         return FormatKineticRep(result, mtaTableXyData, settings.NumericalFormatting);
      }

      /// <summary>
      /// Same structure as FormatKineticPositions, but single values become Y and X is always the
      /// point's one-based number. For example, a position with values 0.2 and 0.4 yields points
      /// (1, 0.2) and (2, 0.4).
      /// </summary>
      private Cell FormatEndpointPositionsAsKinetic(Matrix1D<double> matrix, MatrixSettings settings, List<int> positions, MatrixTransformAnalysisReportSampleTableXYData mtaTableXyData)
      {
         var result = Enumerable.Range(1, positions.Count).Select(_ => new XyDataPosition()).ToList();
         for (var i = 0; i < positions.Count; i++)
         {
            var position = positions[i];
            var position1D = matrix[position];
            if (!position1D.HasPoints)
            {
               result[i].Value.Add(new KineticPoint(1, Double.NaN, false));
               result[i].IsPositionFlagged = true;
            }
            else
            {
               result[i].IsPositionFlagged = position1D.HasPoints && position1D.IsFlagged;
               var points = position1D.Select(x => x).ToList();
               for (int numpoint = 0; numpoint < points.Count; numpoint++)
               {
                  var point = points[numpoint];
                  if (!point.HasValue)
                  {
                     var kineticPoint = new KineticPoint(numpoint + 1, Double.NaN, true);
                     result[i].Value.Add(kineticPoint);
                  }
                  else
                  {
                     var kineticPoint = new KineticPoint(numpoint + 1, point.Value, point.IsFlagged);
                     result[i].Value.Add(kineticPoint);
                  }
               }
            }
         }
         return FormatKineticRep(result, mtaTableXyData, settings.NumericalFormatting);
      }

      /// <summary>
      /// tumbPlot turns each position into one string rep. Every other mode keeps per-point XY data
      /// and the position flag. The second switch only tags the cell with the matching RepDataType.
      /// An unknown mode still reaches the throw, after the reps have been built.
      /// </summary>
      private Cell FormatKineticRep(List<XyDataPosition> result, MatrixTransformAnalysisReportSampleTableXYData mtaTableXyData, NumericalFormatting formatting)
      {
         List<Cell.Rep> reps;
         if (mtaTableXyData == MatrixTransformAnalysisReportSampleTableXYData.tumbPlot)
         {
            reps = result.Select(rep => FormatTumbplot(rep, formatting)).ToList();            
         }
         else
         {
            reps = result.Select(rep => new Cell.Rep{IsFlagged = rep.IsPositionFlagged, XyDatas = GetXYDatas(rep, formatting)}).ToList();
         }

         switch (mtaTableXyData)
         {
            case MatrixTransformAnalysisReportSampleTableXYData.tumbPlot:
               return new Cell
                         {
                            Type = RepDataType.TS,
                            Reps = reps
                         };
            case MatrixTransformAnalysisReportSampleTableXYData.analysisView:
               return new Cell
               {
                  Type = RepDataType.AnalysisView,
                  Reps = reps
               };
            case MatrixTransformAnalysisReportSampleTableXYData.flowGui:
               return new Cell
               {
                  Type = RepDataType.FlowJo,
                  Reps = reps
               };
            case MatrixTransformAnalysisReportSampleTableXYData.flowGui2:
               return new Cell
               {
                  Type = RepDataType.FlowJo2,
                  Reps = reps
               };
            default:
               throw new ArgumentOutOfRangeException("mtaTableXyData", mtaTableXyData, null);
         }
      }

      /// <summary>
      /// Both coordinates go through the same numerical formatting, and each point keeps its own
      /// flag.
      /// </summary>
      private List<Cell.Rep.XYData> GetXYDatas(XyDataPosition rep, NumericalFormatting formatting)
      {
         return rep.Value.Select(
            point => new Cell.Rep.XYData(Format(formatting, point.X, null), Format(formatting, point.Y, null), point.IsFlagged))
                   .ToList();
      }

      /// <summary>
      /// When every point is NaN or flagged, including the case with no points, the rep collapses
      /// to the NaN string and is flagged. Otherwise each point becomes "x;y", with the y of a
      /// flagged point replaced by the NaN string, and the pairs are joined with commas. For
      /// example, an unflagged point (1, 0.5) and a flagged point (2, 0.7) give "1;0.5,2;" followed
      /// by the NaN string, with numbers as Format renders them. The rep then keeps the position's
      /// own flag.
      /// </summary>
      private Cell.Rep FormatTumbplot(XyDataPosition rep, NumericalFormatting formatting)
      {
         var numbersList = new List<string>();
         if (rep.Value.All(x => Double.IsNaN(x.Y) || x.IsFlagged))
         {
            return new Cell.Rep(NanString, true);
         }
         foreach (var point in rep.Value)
         {
            var y = point.IsFlagged ? NanString : Format(formatting, point.Y, null);
            numbersList.Add(string.Format("{0}{1}{2}", Format(formatting, point.X, null), ";", y));
         }
         if (!numbersList.All(x => x == NanString))
         {
            return new Cell.Rep(string.Join(",", numbersList), rep.IsPositionFlagged);
         }
         
         // This fallback is reached only when every joined entry equals the NaN string.
         return new Cell.Rep(NanString, true);
      }

      /// <summary>
      /// averageToOne is not handled for field data and ends in the default throw. For
      /// unmergedEqual, the field name comes from the container matrix info for the original
      /// zContainerNum, even when plex containers redirect the data.
      /// </summary>
      private Cell FormatFieldDataSample(SampleInfo sampleInfo, int zContainerNum, KeyValuePair<string, MatrixInfo> matrixInfo)
      {
         var settings = matrixInfo.Value.MatrixSetting;
         // With plex containers, field data is always read from container 0, whatever the plate.
         var fieldDataZContainer = Data.Measurements.UsePlexContainers ? 0 : zContainerNum;
         switch (settings.ReportContents.SampleTableReplicates)
         {
            case MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.unmergedNoOperation:
               return FormatFieldDataSampleAsList(Data.FieldData, matrixInfo, sampleInfo, fieldDataZContainer);
            case MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.unmergedFirst:
               return GetFirstFieldDataPosition(FormatFieldDataSampleAsList(Data.FieldData, matrixInfo, sampleInfo, fieldDataZContainer));
            case MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.unmergedEqual:
               return FormatEndpointSampleAsEqual(FormatFieldDataSampleAsList(Data.FieldData, matrixInfo, sampleInfo, fieldDataZContainer), matrixInfo.Value.GetContainerMatrixInfo(zContainerNum).Name);
            default:
               throw new ArgumentOutOfRangeException();
         }
      }

      /// <summary>
      /// Yields one rep per layout position of the sample, in layout order, using only the first
      /// point of each position. The field matrix must be a Matrix1D&lt;string&gt;, otherwise the
      /// cast throws. A position without points becomes an empty, flagged rep.
      /// </summary>
      private Cell FormatFieldDataSampleAsList(FieldContainers fieldData, KeyValuePair<string, MatrixInfo> matrixInfo, SampleInfo sampleInfo, int zContainerNum)
      {
         var wellIndexList = _layout.Positions(_layout.GetContainerIndexByPlateIndex(zContainerNum), sampleInfo).ToList();
         var rows = new List<Cell.Rep>();
         var settings = matrixInfo.Value.MatrixSetting;

         // This check turns a missing container into an ArgumentOutOfRangeException that names the
         // container number.
         if (fieldData.Count <= zContainerNum)
         {
            throw new ArgumentOutOfRangeException("zContainerNum", string.Format("Field Data is not available for a container #{0}.", zContainerNum));
         }

         var matrix = (Matrix1D<string>) fieldData[zContainerNum][matrixInfo.Value.Index];
         // symbol and backgroundColor are shared across all positions of the sample. symbol is set
         // once, from the first matching label rule over all positions. backgroundColor ends up as
         // the row colour of the last position that produced one.
         StockImageType? symbol = null;
         string backgroundColor = null;

         foreach (var index in wellIndexList)
         {
            var position = matrix[index];
            if (!position.HasPoints)
            {
               rows.Add(new Cell.Rep(string.Empty, isFlagged: true));
            }
            else
            {
               var positionValue = position[0].HasValue ? position[0].Value : string.Empty;
               string rowBackgroundColor = null;
               var report = new Cell.Rep(positionValue, isFlagged: false, isLabeled: false);
               // A rule matches when the sample's type is among the rule's resolved types and its
               // condition string equals the value exactly. Labels of matching rules are joined
               // with LabelsComaSeparator in rule order, and blank labels are skipped. Within one
               // position, the first matching rule that asks for row highlighting supplies the row
               // colour.
               if (settings.SampleReportLabel != null && settings.SampleReportLabel.Any())
               {
                  string labelText = "";
                  bool isLabeled = false;
                  foreach (var reportLabel in settings.SampleReportLabel)
                  {
                     if (reportLabel.Types.ResolveSampleTypes(_layout).Contains(sampleInfo.TypeId) && reportLabel.Condition == positionValue)
                     {
                        isLabeled = true;
                        string label = EvaluateLabelVariables(reportLabel.Label, positionValue);
                        if (!symbol.HasValue)
                        {
                           symbol = GetRuleLabelSymbol(reportLabel);
                        }
                        if (!string.IsNullOrWhiteSpace(label))
                        {
                           labelText = string.IsNullOrWhiteSpace(labelText)
                                          ? label
                                          : string.Join(LabelsComaSeparator, new[] {labelText, label});
                        }
                        if (string.IsNullOrWhiteSpace(rowBackgroundColor) && reportLabel.HighlightTableRowSpecified && reportLabel.HighlightTableRow)
                        {
                           rowBackgroundColor = reportLabel.BackColour;
                        }
                        // UpdateColorsIfEmpty is called with the colours of every matching rule,
                        // in rule order.
                        report.Style.UpdateColorsIfEmpty(reportLabel.ForeColour, reportLabel.BackColour);
                     }
                  }
                  // Once any rule matched, the value is replaced by the joined label text, which
                  // is empty if every matching label was blank.
                  if (isLabeled)
                  {
                     report.Value = labelText;
                  }
               }
               if (!String.IsNullOrEmpty(rowBackgroundColor))
               {
                  backgroundColor = rowBackgroundColor;
               }
               rows.Add(report);
            }
         }

         return new Cell() {Reps = rows, RowBackgroundColor = backgroundColor, StockImage = symbol};
      }

      /// <summary>
      /// Picks the first rep that is neither flagged nor labeled, and otherwise falls back to the
      /// first rep. An empty rep list makes First throw. The new cell carries only the reps, the
      /// row background colour and the type.
      /// </summary>
      private Cell GetFirstNonFlaggedPosition(Cell cell)
      {
         var report = cell.Reps.FirstOrDefault(x => !x.IsFlagged && !x.IsLabeled) ?? cell.Reps.First();
         return new Cell {Reps = new List<Cell.Rep> { report }, RowBackgroundColor = cell.RowBackgroundColor, Type = cell.Type};
      }

      /// <summary>
      /// Cells with more than one rep are compared by their distinct values. For example, replicate
      /// values "A", "A", "B" give two groups, so the cell is coloured red with white text and a
      /// notification naming the field is shown. A single rep, or identical values, leaves the cell
      /// untouched. The same cell instance is modified and returned.
      /// </summary>
      private Cell FormatEndpointSampleAsEqual(Cell cell, string fieldName)
      {
         if (cell.Reps.Count > 1)
         {
            var items = cell.Reps.GroupBy(r => r.Value).Select(e => e.Key);
            if (items.Count() > 1)
            {
               cell.CellBackgroundColor = "Red";
               cell.FontColor = "White";
               _logger.ShowSaam(new PluginSaamMessageInfo.NotificationMessage(SAMPLE_ENDPOINT_MESSAGE_GUID), 
                  String.Format(
                  "There are sample replicates belonging to the same sample group that contain different {0}; these inconsistencies are highlighted in red in the report's sample table."
                  , fieldName));
            }
         }
         return cell;
      }

      /// <summary>
      /// Only the averaging path uses the custom flag labels; the unmerged modes all start from the
      /// full replicate list built from pmc. Unknown replicate modes throw.
      /// </summary>
      private Cell FormatEndpointSample(SampleInfo sampleInfo, Containers<double> pmc, int zContainerNum, KeyValuePair<string, MatrixInfo> matrixInfo, Dictionary<string, string> customFlagLabels)
      {
         var settings = matrixInfo.Value.MatrixSetting;
         switch (settings.ReportContents.SampleTableReplicates)
         {
            case MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.averageToOne:
               return FormatEndointSampleAsAverage(sampleInfo, zContainerNum, matrixInfo, customFlagLabels, settings);
            case MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.unmergedNoOperation:
               return FormatEndpointSampleAsList(pmc, matrixInfo, sampleInfo, zContainerNum);
            case MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.unmergedFirst:
               return GetFirstNonFlaggedPosition(FormatEndpointSampleAsList(pmc, matrixInfo, sampleInfo, zContainerNum));
            case MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.unmergedEqual:
               return FormatEndpointSampleAsEqual(FormatEndpointSampleAsList(pmc, matrixInfo, sampleInfo, zContainerNum), matrixInfo.Value.GetContainerMatrixInfo(zContainerNum).Name);
            default:
               throw new ArgumentOutOfRangeException();
         }
      }

      /// <summary>
      /// Picks the first rep with a non-empty value, so flagged placeholders for positions without
      /// points are skipped. It falls back to the first rep, and an empty list throws. The new cell
      /// keeps only the reps, the row colour and the type.
      /// </summary>
      private Cell GetFirstFieldDataPosition(Cell cell)
      {
         var report = cell.Reps.FirstOrDefault(x => !string.IsNullOrEmpty(x.Value)) ?? cell.Reps.First();
         return new Cell {Reps = new List<Cell.Rep> { report }, RowBackgroundColor = cell.RowBackgroundColor, Type = cell.Type};
      }
   }
}
