/*
 * Builds the report elements for a transform's content section for one Z container (plate).
 * GeneratePrivate matches each configured content entry to session report content for that plate,
 * runs the generators created by TransformReportItemGeneratorFactory, adjusts equation float flags
 * and sheet names, and wraps every element in one TransformContentData. GenerateEmptyPrivate
 * instead finds the configured transform whose report items overlap this content and yields
 * placeholder HeaderData ids, expanding dose-response charts and tables into one header per
 * expected sample group. Both paths set ZContainerNum before building the id, because the id and
 * the layout counts read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Charting;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.TransformReportItemGeneration;
using NormeRex.PlugIns.TransformDataCaching;

namespace NormeRex.Analysis.Core.Generators
{
	public class TransformContentGenerator : ReportItemGeneratorBase
	{
		#region private Members

		readonly AnalysisSessionData _analysisSessionData;
		/// <summary>
		/// Passed by ref to ReportHelpers.GenerateTransformContentId only when the report has no Id
		/// of its own, so that helper can change it between calls.
		/// </summary>
		int _defaultId;
		readonly TransformContentReport _reportTransformContent;

		#endregion private Members


		#region Constructors

		/// <summary>
		/// Initializes a new instance of the TransformContentGenerator class.
		/// </summary>
		/// <param name="generatorContext">Transform plugin context.</param>
		/// <param name="analysisSessionData">Session data.</param>
		/// <param name="reportTransformContent">Report data from transform.xml</param>
		public TransformContentGenerator(IGeneratorContext generatorContext, AnalysisSessionData analysisSessionData,
			TransformContentReport reportTransformContent)
			: base(generatorContext, reportTransformContent, false)
		{
			_analysisSessionData = analysisSessionData ?? throw new ArgumentNullException(nameof(analysisSessionData));
			_reportTransformContent = reportTransformContent ?? throw new ArgumentNullException(nameof(reportTransformContent));
		}


		#endregion Constructors


		#region private Properties

		private AnalysisSessionData AnalysisSessionData
		{
			get { return _analysisSessionData; }
		}

		#endregion private Properties


		#region Protected Members

		/// <summary>
		/// The base id is the configured Id, or a generated one when it is empty. AddPlateNumToId
		/// then appends the plate number, so that output for different plates gets distinct ids.
		/// </summary>
		override protected string GetReportItemId(int zContainerNum)
		{
			var baseId = !string.IsNullOrEmpty(_reportTransformContent.Id)
				? _reportTransformContent.Id
				: ReportHelpers.GenerateTransformContentId(GeneratorContext, ref _defaultId);
			return AddPlateNumToId(baseId, zContainerNum);
		}

		/// <summary>
		/// Generates header-only elements for the transform content.
		/// </summary>
		protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
		{
			// the base class doesn't have the Z plate value to calculate the element ID where you'd expect it to be set.
			ZContainerNum = zContainerNum;
			return GenerateEmptyPrivate(GetReportItemId(zContainerNum));
		}

		/// <summary>
		/// As an iterator, this body runs only when the result is enumerated. It yields at most one
		/// TransformContentData, and yields nothing when the session has no report content or the
		/// report lists no content entries.
		/// </summary>
		override protected IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
		{
			if (_analysisSessionData.ReportContent == null || _reportTransformContent.Content == null)
				yield break;

			// Ignore what's in the base class from WriteableCollectionHelper and set the Id here using GetReportItemId.  problem is
			// that when plugins call GeneratePrivate multiple times for multiple plates, the GetReportItemId in the constructor overwrites
			// previously stored elements in the Report with the last plate's data.  Need to determine Id based on the plate number so they
			// can be indexed.
			ZContainerNum = zContainerNum;
			var reportId = GetReportItemId(zContainerNum);

			var transformReportData = new List<ITableData>();
			// Set to true when a generator is skipped, and reset after the next included
			// generator's elements, so it affects only the generator that follows a skipped one.
			var isSeparateContentItem = false;
			// Tracks whether the last non-null element processed was an equation. It is not reset
			// between generators, so a run of equations can span them.
			var firstEquationForTransform = false;
			var linkedTransformReportContent = GetLinkedContent(zContainerNum).ToArray();
			var transformGeneratorFactory = new TransformReportItemGeneratorFactory(_analysisSessionData, GeneratorContext);
			var transformContentGenerators = transformGeneratorFactory.CreateTransformContentGenerators(
				linkedTransformReportContent, zContainerNum, Logger);
			foreach (var transformContentGenerator in transformContentGenerators)
			{
				// Don't bother calling Generate if this item isn't going to be included for this container.
				if (!transformContentGenerator.ValidateInclusion())
				{
					isSeparateContentItem = true;
					continue;
				}

				// Each generator receives the shared reportId, so its elements are keyed under
				// this plate's id.
				var tableData = transformContentGenerator.Generate(reportId).ToArray();

				for (var i = 0; i < tableData.Length; i++)
				{
					var reportElement = tableData[i];
					if (reportElement == null)
						continue;

					var equationData = reportElement as EquationData;

					if (equationData != null)
					{
						SynchronizeEquation(equationData, isSeparateContentItem, firstEquationForTransform);

						firstEquationForTransform = true;
					}
					else
						firstEquationForTransform = false;

					// A sheet name on the individual content item overrides the report-level one.
					SetSheetName(_reportTransformContent, reportElement, zContainerNum, transformContentGenerator.ReportTransformContent);

					transformReportData.Add(reportElement);
				}

				isSeparateContentItem = false;
			}

			Logger.Write(string.Format("Generated {0} report element{1}", transformReportData.Count,
				transformReportData.Count == 1 ? "" : "s"));

			yield return new TransformContentData
			{
				Id = reportId,
				Title = ReportElementMacrosHelper.ApplyMacros(_reportTransformContent.Title, zContainerNum),
				SheetName = ReportElementMacrosHelper.ApplyMacros(_reportTransformContent.SheetName, zContainerNum),
				Items = transformReportData
			};
		}

		/// <summary>
		/// The "Title" header is inserted at the front only when at least one placeholder was
		/// produced, so an unmatched transform yields an empty sequence.
		/// </summary>
		private IEnumerable<ITableData> GenerateEmptyPrivate(string reportElementId)
		{
			var transform = FindTransform();
			if (transform == null)
				return Enumerable.Empty<ITableData>();

			var transformReport = GenerateEmptyPrivate(reportElementId, transform).ToList();
			if (transformReport.Any())
				transformReport.Insert(0, new HeaderData { Id = reportElementId + "Title" });

			return transformReport;
		}

		/// <summary>
		/// Transforms with a null or empty report item list are filtered out first, so
		/// ContainsReportContent can read ReportContent.Item without a null check.
		/// </summary>
		private Transform FindTransform()
		{
			return GeneratorContext.GetConfig().Transforms.Transform
				.Where(t => t.ReportContent?.Item?.Any() == true)
				.FirstOrDefault(ContainsReportContent);
		}

		private bool ContainsReportContent(Transform transform)
		{
			// Returns false when the report has no content entries. In that case FindTransform
			// yields null and no placeholders are made.
			return _reportTransformContent.Content != null && transform.ReportContent.Item.Select(item => item.Id)
				.Intersect(_reportTransformContent.Content.Select(content => content.ItemId))
				.Any();
		}

		/// <summary>
		/// A skipped previous item clears Float to null. Otherwise Float stays true only if it was
		/// true and the previous element was an equation. For example, with three consecutive
		/// equations all having Float true, the first becomes false and the next two stay true.
		/// </summary>
		private void SynchronizeEquation(EquationData equationData, bool isSeparateContentItem, bool firstEquationForTransform)
		{
			if (isSeparateContentItem)
			{
				equationData.Float = null;
				return;
			}

			equationData.Float = firstEquationForTransform && equationData.Float == true;
		}


		/// <summary>
		/// Applies the sheet name of the content item, or else of the report, to the report element.
		/// </summary>
		/// <param name="reportTransformContentReport"></param>
		/// <param name="resultObject"></param>
		/// <param name="zPlateIndex"></param>
		/// <param name="reportTransformContent"></param>
		private void SetSheetName(TransformContentReport reportTransformContentReport, ITableData resultObject, int zPlateIndex,
			TransformContentReportContent reportTransformContent)
		{
			var sheetName = string.IsNullOrEmpty(reportTransformContent.SheetName)
				? reportTransformContentReport.SheetName
				: reportTransformContent.SheetName;
			if (!string.IsNullOrEmpty(sheetName))
			{
				resultObject.SheetName = ReportElementMacrosHelper.ApplyMacros(sheetName, zPlateIndex);
			}
		}


		private IEnumerable<LinkedTransformReportContent> GetLinkedContent(int zPlateIndex)
		{
			foreach (var reportContent in _reportTransformContent.Content)
			{
				// Matches on both item ID and plate index. Content entries with no match for this
				// plate are dropped, while the others keep their configured order.
				var foundReportContent = _analysisSessionData.ReportContent.FirstOrDefault(x => x.ID == reportContent.ItemId && x.ZPlateIndex == zPlateIndex);

				if (foundReportContent != null)
				{
					yield return new LinkedTransformReportContent(foundReportContent, reportContent);
				}
			}
		}

		/// <summary>
		/// Parses the comma-separated type string into integers and asks the layout for the
		/// sample-group count of the current ZContainerNum. That value must already be set for the
		/// right plate.
		/// </summary>
		private int GetExpectedTotalLayoutCount(string plateProcessingTypeStr)
		{
			var plateProcessingType = CsvFormatter.ReadCsvToInts(plateProcessingTypeStr);
			return GeneratorContext.GetLayout().GetTotalSampleGroups(ZContainerNum, plateProcessingType);
		}

		/// <summary>
		/// Yields one default header per content entry, unless the item is a sample table column
		/// (which yields nothing) or a dose-response chart or table that expands into several
		/// headers. Entries not found in the transform still get the default header.
		/// </summary>
		private IEnumerable<ITableData> GenerateEmptyPrivate(string reportElementId, Transform transform)
		{
			foreach (var content in _reportTransformContent.Content)
			{
				var item = transform.ReportContent.Item.FirstOrDefault(c => c.Id.Equals(content.ItemId));

				if (item != null)
				{
					if (item.Type == TransformContentItemType.SampleTableColumn)
						continue;

					// Settings are considered only for DoseResponseCurves transforms, so other
					// transforms always fall through to the single default header.
					var equationPlotSettings = (transform.ClassName == ClassName.DoseResponseCurves)
						? (transform.Settings == null ? null : transform.Settings.Item)
						: null;
					var doseResponseCurvesSettings = equationPlotSettings as DoseResponseCurvesSettings;

					if (doseResponseCurvesSettings != null)
					{
						switch (item.Type)
						{
							case TransformContentItemType.Chart:
								if (doseResponseCurvesSettings.PlotSeparateCharts)
								{
									// The count is re-evaluated on every iteration. Part numbers
									// start at 1: with id "R1", item "C" and three groups, this
									// yields R1C_Part1, R1C_Part2 and R1C_Part3.
									for (var i = 1; i <= GetExpectedTotalLayoutCount(doseResponseCurvesSettings.Type); i++)
									{
										yield return new HeaderData { Id = string.Format("{0}{1}{2}{3}", reportElementId, content.ItemId, "_Part", i) };
									}
									// Skips the default header for this entry, since the per-part
									// headers replace it.
									continue;
								}

								break;

							case TransformContentItemType.Table:
								// Expansion happens only for the item named
								// DoseResponseCurveDataTables and only with more than one group.
								// Indices start at 0, so two groups give R1TTable0 and R1TTable1.
								if (item.Name.Equals("DoseResponseCurveDataTables") && GetExpectedTotalLayoutCount(doseResponseCurvesSettings.Type) > 1)
								{
									for (var i = 0; i < GetExpectedTotalLayoutCount(doseResponseCurvesSettings.Type); i++)
									{
										yield return new HeaderData { Id = string.Format("{0}{1}Table{2}", reportElementId, content.ItemId, i) };
									}
									// Skips the default header, because the per-group table
									// headers stand in for it.
									continue;
								}

								break;
						}
					}
				}

				// Reached for unmatched items, for non-dose-response transforms, and for charts
				// and tables that were not expanded.
				yield return new HeaderData { Id = reportElementId + content.ItemId };
			}
		}
		#endregion Protected Members



	}
}
