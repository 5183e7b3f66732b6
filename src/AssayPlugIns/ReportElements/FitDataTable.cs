/*
 * Builds the XML GroupTable element that reports a curve fit's calibrators: one Header element
 * followed by one Row element for each calibrator. CreateFitDataTable is the only public entry
 * point. It builds the header and the lazily generated rows from one CreateFitDataTableParams,
 * which both sides read so that their column choices match. Each row takes its concentration,
 * wells, raw and normalised endpoint values, fit y values, standard error, back-fit and recovery
 * cells from the MantaFitResult and the calibrator result sequences by row index. Cells are made
 * through ReportElementHelpers and EndpointDataTable, and any null cell is skipped by LINQ to XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayPlugIns.Analysis;
using AssayPlugIns.Utility.LinqExtensions;
using AssayRun;

namespace AssayPlugIns.ReportElements
{
	/// <summary>
	/// Stateless. Every method works only on the parameters object and the row index it is passed,
	/// so each call rebuilds the header and rows from scratch.
	/// </summary>
	public static class FitDataTable
	{
		/// <summary>
		/// Attributes come first, then the header, then the rows. The float attribute is added only
		/// when FloatTable is set, because XElement skips null content. The row sequence is
		/// enumerated while this element is built, so errors raised during row generation surface
		/// from this call.
		/// </summary>
		public static XElement CreateFitDataTable(CreateFitDataTableParams createFitDataTableParams)
		{
			return new XElement("GroupTable",
				ReportElementHelpers.NewAttributeId(createFitDataTableParams.Id),
				ReportElementHelpers.NewAttributeSheetNameIfSpecified(createFitDataTableParams.TargetSheetName),
				createFitDataTableParams.FloatTable ? ReportElementHelpers.NewAttributeFloat(true) : null,
				ReportElementHelpers.NewAttributesReplicateOrienatationSettings(createFitDataTableParams.ReplicateOrienatation, createFitDataTableParams.GroupSeparatorStyle),
				CreateFitDataTableHeader(createFitDataTableParams),
				CreateFitDataTableRows(createFitDataTableParams)
			);
		}

		/// <summary>
		/// Iterator that yields one Row for each row index from 0 to NumCalibrators minus one.
		/// Every row-indexed array read below must therefore hold at least NumCalibrators entries.
		/// The yValuesAll check runs only when enumeration starts, not when the method is called.
		/// </summary>
		private static IEnumerable<XElement> CreateFitDataTableRows(CreateFitDataTableParams createFitDataTableParams)
		{
			// Throws before any row is produced, with a message that names the missing field.
			if (createFitDataTableParams.MantaFitResult.yValuesAll == null)
			{
				throw new NullReferenceException("mantaFitResult.yValuesAll == null");
			}
			// The input sequences are materialised once so that each row can index them by
			// position instead of enumerating them again.
			var calibratorRawResultsArray = createFitDataTableParams.CalibratorRawResults.ToArray();
			var calibratorNormalisedData = createFitDataTableParams.CalibratorNormalisedData.ToArray();
			for (var row = 0; row < createFitDataTableParams.NumCalibrators; ++row)
			{
				// Calibrator labels are one-based: row 0 gets the type name followed by 1, and row
				// 4 gets the name followed by 5.
				var colsSampleName = ReportElementHelpers.NewColsSampleName(true,
					createFitDataTableParams.CalibratorTypeName + (row + 1),
					createFitDataTableParams.CalibratorTypeColour);

				var colConcAndWells = CreateConcAndWellCol(createFitDataTableParams, row);
				// The cell order here is the table's column order and must stay in step with
				// CreateFitDataTableHeader. The standard error cell is null, and so dropped, when
				// it is not requested.
				var resultsTableRow = new XElement("Row",
					colsSampleName,
					colConcAndWells,
					GetRawAndNormalised(createFitDataTableParams, calibratorRawResultsArray, calibratorNormalisedData, row),
					createFitDataTableParams.IncludeStandardError ? GetStandardError(createFitDataTableParams.MantaFitResult, row) : null,
					GetBackFit(createFitDataTableParams, row),
					GetRecovery(createFitDataTableParams, row));

				yield return resultsTableRow;
			}
		}

		/// <summary>
		/// Yields the endpoint cells for one row in one of two layouts, chosen by
		/// RawAndNormalisedButFitToRaw. In that mode the raw columns come from the fit's own y
		/// values and the normalised columns come from the separate normalised data. Otherwise the
		/// raw columns come from the raw results, and the fit y value and its average always follow
		/// them.
		/// </summary>
		private static IEnumerable<XElement> GetRawAndNormalised(CreateFitDataTableParams createFitDataTableParams, ResultEndpointGroup[] calibratorRawResultsArray, ResultEndpointGroup[] calibratorNormalisedData, int row)
		{
			var includeRaw = createFitDataTableParams.IncludeRaw;
			var includeRawAverage = createFitDataTableParams.IncludeRawAverage;
			var includeRawPcv = createFitDataTableParams.IncludeRawPcv;
			var includeNormalised = createFitDataTableParams.IncludeNormalised;
			var includeNormalisedAverage = createFitDataTableParams.IncludeNormalisedAverage;

			if (createFitDataTableParams.RawAndNormalisedButFitToRaw)
			{
				if (includeRaw)
				{
					yield return GetYValuesUsedInFit(createFitDataTableParams.MantaFitResult, row);
				}
				if (includeRawAverage)
				{
					yield return GetYValuesUsedInFitAverage(createFitDataTableParams.MantaFitResult, row);
				}
				if (includeRawPcv)
				{
					// The %CV is taken from the fit inputs, not from the raw results, so this cell
					// is null unless the fit was to the average.
					yield return GetYValuesUsedInFitPCV(createFitDataTableParams, row);
				}

				// NORMAILSED BY SOMETHING ELSE
				if (includeNormalised)
				{
					// The normalised array is indexed by the same row, so it must be ordered like
					// the calibrators.
					yield return EndpointDataTable.CreateResultEndpointGroupColWithAnyReps(calibratorNormalisedData[row]);
				}
				if (includeNormalisedAverage)
				{
					yield return EndpointDataTable.CreateResultEndpointGroupColReportedResult(calibratorNormalisedData[row]);
				}
			}
			else
			{
				if (includeRaw)
				{
					yield return EndpointDataTable.CreateResultEndpointGroupColWithAnyReps(calibratorRawResultsArray[row]);
				}
				if (includeRawAverage)
				{
					yield return EndpointDataTable.CreateResultEndpointGroupColReportedResult(calibratorRawResultsArray[row]);
				}
				if (includeRawPcv)
				{
					yield return EndpointDataTable.CreateResultEndpointGroupColPCV(calibratorRawResultsArray[row], createFitDataTableParams.NumberFormattingOptionsForPcv);
				}
				// No include flag controls these two fit columns in this layout. The average cell
				// is null when the fit was not to the average.
				yield return GetYValuesUsedInFit(createFitDataTableParams.MantaFitResult, row);
				yield return GetYValuesUsedInFitAverage(createFitDataTableParams.MantaFitResult, row);
			}
		}

		/// <summary>
		/// Returns null, which drops the cell, when the fit result has no standard error for this
		/// row. Otherwise it returns a cell holding the reported result of that standard error
		/// group.
		/// </summary>
		private static XElement GetStandardError(MantaFitResult mantaFitResult, int row)
		{
			var standardErrorYValuesForRow = mantaFitResult.GetStandardErrorYValuesForRow(row);
			return standardErrorYValuesForRow == null ? null : ReportElementHelpers.NewCol(standardErrorYValuesForRow.ReportedResult);
		}

		/// <summary>
		/// Has three outcomes. It returns null when the fit was not to the average. It returns the
		/// row's own reported result when plateNumWithStandardOn is not -1. Otherwise it returns
		/// the mean of the reported results of all groups that GetResults returns for the row, or
		/// NA when there are none.
		/// </summary>
		private static XElement GetYValuesUsedInFitAverage(MantaFitResult mantaFitResult, int row)
		{
			if (!mantaFitResult.fittedToAverage)
			{
				return null;
			}

			if (mantaFitResult.plateNumWithStandardOn != -1)
			{
				return EndpointDataTable.CreateResultEndpointGroupColReportedResult(mantaFitResult.yValuesAll[row]);
			}

			var multipleGroupResultsForRow = AnalysisPlugInBase.GetResults(mantaFitResult.yValuesAll, row);

			if (!multipleGroupResultsForRow.Any())
			{
				return ReportElementHelpers.NewColNA();
			}

			// For example, two groups reporting 4.0 and 6.0 give a cell of 5.0, formatted with the
			// first group's number formatting options.
			var averageOfMultipleGroups = AnalysisPlugInBase.GetResults(multipleGroupResultsForRow).Average();
			return ReportElementHelpers.NewCol(averageOfMultipleGroups, multipleGroupResultsForRow.First().Endpoint.NumberFormattingOptions);
		}

		/// <summary>
		/// The sample %CV needs at least two included y values. A single value, or none, gives an
		/// NA cell instead of a number.
		/// </summary>
		private static XElement GetYValuesUsedInFitPCV(CreateFitDataTableParams createFitDataTableParams, int row)
		{
			if (!createFitDataTableParams.MantaFitResult.fittedToAverage)
			{
				return null;
			}

			var includedYValuesAsArray = AnalysisPlugInBase.GetIncludedYValues(createFitDataTableParams.MantaFitResult, row).ToArray();

			if (includedYValuesAsArray.Length < 2)
			{
				// can't calculate this
				return ReportElementHelpers.NewColNA();
			}

			var percentageCv = includedYValuesAsArray.SamplePercentageCV();
			return ReportElementHelpers.NewCol(percentageCv, createFitDataTableParams.NumberFormattingOptionsForPcv);
		}

		/// <summary>
		/// Shares CreateFitResultColumnRow with the back-fit and recovery columns, so it throws
		/// when the row has no result groups.
		/// </summary>
		private static XElement GetYValuesUsedInFit(MantaFitResult mantaFitResult, int row)
		{
			return CreateFitResultColumnRow(mantaFitResult, mantaFitResult.yValuesAll, row);
		}

		/// <summary>
		/// Each recovery flag adds one column, read from its own recovery array on the fit result.
		/// </summary>
		private static IEnumerable<XElement> GetRecovery(CreateFitDataTableParams createFitDataTableParams, int row)
		{
			if (createFitDataTableParams.IncludeRecovery)
			{
				yield return CreateFitResultColumnRow(createFitDataTableParams.MantaFitResult, createFitDataTableParams.MantaFitResult.yValuesAllBackFitRecovery, row);
			}
			if (createFitDataTableParams.IncludeRecoveryAverage)
			{
				yield return CreateFitResultColumnRow(createFitDataTableParams.MantaFitResult, createFitDataTableParams.MantaFitResult.yValuesAllBackFitAverageRecovery, row);
			}
		}

		/// <summary>
		/// The back-fit average and %CV share one pass. Replicate values that are not flagged are
		/// pooled across all of the row's groups, so a group with more replicates carries more
		/// weight. For example, pooled values 10, 12 and 14 give an average of 12. A single pooled
		/// value gives a number for the average but NA for the %CV.
		/// </summary>
		private static IEnumerable<XElement> GetBackFit(CreateFitDataTableParams createFitDataTableParams, int row)
		{
			if (createFitDataTableParams.IncludeBackFit)
			{
				yield return CreateFitResultColumnRow(createFitDataTableParams.MantaFitResult, createFitDataTableParams.MantaFitResult.yValuesAllBackFit, row);
			}
			if (createFitDataTableParams.IncludeBackFitAverage || createFitDataTableParams.IncludeBackFitPcv)
			{
				var multipleGroupResultsForRow = GetFitResultsForRow(createFitDataTableParams.MantaFitResult, createFitDataTableParams.MantaFitResult.yValuesAllBackFit, row);
				var groupedValues = multipleGroupResultsForRow.Select(x => x.ReplicatesNotFlaggedValues).ToList();
				var includedValues = groupedValues.SelectMany(l => l).ToList();

				if (createFitDataTableParams.IncludeBackFitAverage)
				{
					if (includedValues.Any())
					{
						var avgBackfitValues = includedValues.Average();
						// Formatting comes from the first group. This branch runs only when
						// included values exist, so at least one group is present.
						var numberFormattingOptions = multipleGroupResultsForRow.First().Endpoint.NumberFormattingOptions;
						yield return ReportElementHelpers.NewCol(avgBackfitValues, numberFormattingOptions);
					}
					else
					{
						yield return ReportElementHelpers.NewColNA();
					}
				}

				if (createFitDataTableParams.IncludeBackFitPcv)
				{
					if (includedValues.Count > 1)
					{
						var avgPcv = includedValues.SamplePercentageCV();
						yield return ReportElementHelpers.NewCol(avgPcv, createFitDataTableParams.NumberFormattingOptionsForPcv);
					}
					else
					{
						yield return ReportElementHelpers.NewColNA();
					}
				}
			}
		}

		/// <summary>
		/// Throws when the row yields no groups. Otherwise, a fit that is not averaged across
		/// plates shows the row's single group with any replicates, and a fit averaged across
		/// plates shows the replicates of every group for the row.
		/// </summary>
		private static XElement CreateFitResultColumnRow(MantaFitResult mantaFitResult, ResultEndpointGroup[] data,
			int row)
		{
			var resultEndpointGroup = GetFitResultsForRow(mantaFitResult, data, row);

			if (!resultEndpointGroup.Any())
			{
				throw new InvalidProgramException("No results found for row: " + row);
			}

			if (!mantaFitResult.IsFitFromAverageAcrossPlates)
			{
				return EndpointDataTable.CreateResultEndpointGroupColWithAnyReps(resultEndpointGroup.First());
			}
			return EndpointDataTable.CreateResultEndpointGroupColReps(resultEndpointGroup);
		}

		/// <summary>
		/// Without averaging across plates, the row maps to exactly one group, data[row]. With
		/// averaging, the groups come from AnalysisPlugInBase.GetResults for the row.
		/// </summary>
		private static IEnumerable<ResultEndpointGroup> GetFitResultsForRow(MantaFitResult mantaFitResult, ResultEndpointGroup[] data, int row)
		{
			if (!mantaFitResult.IsFitFromAverageAcrossPlates)
			{
				yield return data[row];
				yield break;
			}
			foreach (var resultEndpointGroup in AnalysisPlugInBase.GetResults(data, row))
			{
				yield return resultEndpointGroup;
			}
		}

		/// <summary>
		/// The dilution-factor flag only decides the order: concentration comes before wells when
		/// it is set, and wells come first otherwise. The concentration cell is always produced;
		/// the wells cell only when IncludeWellColumn is set.
		/// </summary>
		private static IEnumerable<XElement> CreateConcAndWellCol(CreateFitDataTableParams createFitDataTableParams,
			int row)
		{
			if (createFitDataTableParams.IncluderDilutionFactorsColumn)
			{
				yield return ReportElementHelpers.NewCol(createFitDataTableParams.MantaFitResult.GetXValuesAllForRow(row));

				if (createFitDataTableParams.IncludeWellColumn)
					yield return ReportElementHelpers.NewColRepsForRow(createFitDataTableParams.PositionsForEachRow, row);
			}
			else
			{
				if (createFitDataTableParams.IncludeWellColumn)
					yield return ReportElementHelpers.NewColRepsForRow(createFitDataTableParams.PositionsForEachRow, row);

				yield return ReportElementHelpers.NewCol(createFitDataTableParams.MantaFitResult.GetXValuesAllForRow(row));
			}
		}

		/// <summary>
		/// Column titles follow the same order as the row cells in CreateFitDataTableRows. Each
		/// optional column passes its include flag together with its title text. The header row
		/// height is fixed at 30.
		/// </summary>
		private static XElement CreateFitDataTableHeader(CreateFitDataTableParams createFitDataTableParams)
		{
			return new XElement("Header", ReportElementHelpers.NewAttributeRowHeight(30),
				// sample info
				ReportElementHelpers.NewColHeaderForSampleTypeGraphic(),
				ReportElementHelpers.NewColAutoFit("Calibrator"),

				// conc and wells
				CreateWellsAndConcColumns(createFitDataTableParams),

				// endpoints
				GetRawAndNormalisedHeaders(createFitDataTableParams),

				// standard error
				ReportElementHelpers.NewColAutoFit(createFitDataTableParams.IncludeStandardError,
					createFitDataTableParams.TextStandardError),
				// backfit
				ReportElementHelpers.NewColAutoFit(createFitDataTableParams.IncludeBackFit,
					GetBackFitText(createFitDataTableParams)),
				ReportElementHelpers.NewColAutoFit(createFitDataTableParams.IncludeBackFitAverage,
					GetBackFitAverageText(createFitDataTableParams)),
				ReportElementHelpers.NewColAutoFit(createFitDataTableParams.IncludeBackFitPcv,
					GetBackFitPcvText(createFitDataTableParams)),
				// recovery
				ReportElementHelpers.NewColAutoFit(createFitDataTableParams.IncludeRecovery, "Recovery\n%"),

				ReportElementHelpers.NewColAutoFit(createFitDataTableParams.IncludeRecoveryAverage, "Recovery\n% (Average)"));
		}

		/// <summary>
		/// All back-fit titles start from the configured back-fit text, or Backfit when that text
		/// is empty, and then add the back-fit concentration units.
		/// </summary>
		private static string GetBackFitPcvText(CreateFitDataTableParams createFitDataTableParams)
		{
			return
				ReportElementHelpers.CreateTitleWithOptionalUnits (string.Format("{0} %CV", GetBackFitText(createFitDataTableParams.BackfitText)),
					createFitDataTableParams.ConcUnitsBackFit, true);
		}

		/// <summary>
		/// Like the plain back-fit title, but the text goes through FormatWithAverageOnNewLine
		/// before the units are added.
		/// </summary>
		private static string GetBackFitAverageText(CreateFitDataTableParams createFitDataTableParams)
		{
			return
				ReportElementHelpers.CreateTitleWithOptionalUnits(
					ReportElementHelpers.FormatWithAverageOnNewLine(GetBackFitText(createFitDataTableParams.BackfitText)), createFitDataTableParams.ConcUnitsBackFit, true);
		}

		/// <summary>
		/// This overload takes the parameters, resolves the text with the string overload below and
		/// adds units, so a null or empty BackfitText still gives a titled column.
		/// </summary>
		private static string GetBackFitText(CreateFitDataTableParams createFitDataTableParams)
		{
			return ReportElementHelpers.CreateTitleWithOptionalUnits (GetBackFitText(createFitDataTableParams.BackfitText),
					createFitDataTableParams.ConcUnitsBackFit, true);
		}

		private static IEnumerable<XElement> GetRawAndNormalisedHeaders(CreateFitDataTableParams createFitDataTableParams)
		{
			// The raw headers come first in both modes, matching the order in GetRawAndNormalised.
			// When the fit is to the raw data, the raw average and %CV cells are those of the fit
			// input, which are only produced for fits to the average.
			var rawSummaryCells = !createFitDataTableParams.RawAndNormalisedButFitToRaw || createFitDataTableParams.MantaFitResult.fittedToAverage;
			yield return ReportElementHelpers.NewColAutoFit(createFitDataTableParams.IncludeRaw, createFitDataTableParams.RawText);
			yield return ReportElementHelpers.NewColAutoFit(createFitDataTableParams.IncludeRawAverage && rawSummaryCells, ReportElementHelpers.FormatWithAverageOnNewLine(createFitDataTableParams.RawText));
			yield return ReportElementHelpers.NewColAutoFit(createFitDataTableParams.IncludeRawPcv && rawSummaryCells, string.Format("{0} %CV", createFitDataTableParams.RawText));
			// The fit-input titles depend on the mode. In fit-to-raw mode, the normalised titles
			// follow their own flags. Otherwise the fit input title is always present, and its
			// average title appears only when the fit was to the average, matching the row cells.
			if (createFitDataTableParams.RawAndNormalisedButFitToRaw)
			{
				if (createFitDataTableParams.IncludeNormalised)
				{
					yield return ReportElementHelpers.NewColAutoFit(createFitDataTableParams.CurveFitInputText);
				}
				if (createFitDataTableParams.IncludeNormalisedAverage)
				{
					// Shown whether the fit was to the average or to the replicates, as the matching
					// row cell of the normalised data is.
					yield return ReportElementHelpers.NewColAutoFit(ReportElementHelpers.FormatWithAverageOnNewLine(createFitDataTableParams.CurveFitInputTextForAverage));
				}
			}
			else
			{
				yield return ReportElementHelpers.NewColAutoFit(createFitDataTableParams.CurveFitInputText);
				yield return ReportElementHelpers.NewColAutoFit(createFitDataTableParams.MantaFitResult.fittedToAverage, ReportElementHelpers.FormatWithAverageOnNewLine(createFitDataTableParams.CurveFitInputTextForAverage));
			}
		}

		/// <summary>
		/// Falls back to the fixed text Backfit when the input is null or empty.
		/// </summary>
		private static string GetBackFitText(string backfitText)
		{
			if (string.IsNullOrEmpty(backfitText))
			{
				return "Backfit";
			}
			return backfitText;
		}

		/// <summary>
		/// Uses the same order as CreateConcAndWellCol. Here, though, the wells title appears
		/// whenever WellsText is non-empty, and it also receives IsFitFromAverageAcrossPlates.
		/// </summary>
		private static IEnumerable<XElement> CreateWellsAndConcColumns(CreateFitDataTableParams createFitDataTableParams)
		{
			if (createFitDataTableParams.IncluderDilutionFactorsColumn)
			{
				yield return ReportElementHelpers.NewColConc(createFitDataTableParams.ConcentrationText, createFitDataTableParams.ConcUnitsXAxis, createFitDataTableParams.ConcUnitsOnNewLine);

				if (!string.IsNullOrEmpty(createFitDataTableParams.WellsText))
					yield return ReportElementHelpers.CreateWellsColumn(createFitDataTableParams.WellsText, createFitDataTableParams.MantaFitResult.IsFitFromAverageAcrossPlates);
			}
			else
			{
				if (!string.IsNullOrEmpty(createFitDataTableParams.WellsText))
					yield return ReportElementHelpers.CreateWellsColumn(createFitDataTableParams.WellsText, createFitDataTableParams.MantaFitResult.IsFitFromAverageAcrossPlates);

				yield return ReportElementHelpers.NewColConc(createFitDataTableParams.ConcentrationText, createFitDataTableParams.ConcUnitsXAxis, createFitDataTableParams.ConcUnitsOnNewLine);
			}
		}
	}

}
