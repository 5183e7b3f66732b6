/*
 * Builds the sample report table for one container, with a leading "Sample" column followed by
 * each included header. Report settings whose value parses as false hide the header with a
 * matching Id. They do this by setting Included on the shared table's headers, and both the header
 * list and every row later read that flag. Each sample produces one row with the sample name, an
 * optional icon and one styled cell per included column. The generator yields at most one table.
 */
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using System.Collections.Generic;
using System.Linq;
using DataDoubleFormatting = NormeRex.Data.DoubleFormatting;

namespace NormeRex.Analysis.Core.Generators.TransformContentGenerators
{
	internal class SampleContentGenerator : TransformContentGeneratorBase
	{
		private readonly SampleContent _sampleContentTable;

		public SampleContentGenerator(IGeneratorContext generatorContext, ICalculationLoggerBase logger, TransformContentReportContent contentItem, SampleContent sampleContentTable, int zContainerNum)
			: base(generatorContext, logger, contentItem, zContainerNum)
		{
			_sampleContentTable = sampleContentTable;
		}

		protected override IEnumerable<ITableData> DoGenerate(string transformContentId)
		{
			var reportContent = ReportTransformContent;
			// Nothing is produced when the content is missing, excluded from the report or has no
			// rows.
			if (reportContent == null || !reportContent.Include || _sampleContentTable.RowCount == 0)
				yield break;

			var tableId = transformContentId + _sampleContentTable.ID;
			if (ReportTransformContent.Setting != null)
			{
				foreach (var setting in ReportTransformContent.Setting)
				{
					// Only values that parse as false hide a header. "true" or unparsable values
					// leave it unchanged. A hidden header stays hidden for later calls because the
					// change is made on the table itself.
					if (bool.TryParse(setting.Value, out bool isIncluded) && isIncluded == false)
					{
						foreach (var header in _sampleContentTable.Headers.Where(sampleContentHeader => sampleContentHeader.Id == setting.Property))
						{
							header.Included = false;
						}
					}
				}
			}

			// ToList runs BuildColumnHeaders here, after the settings loop, so hidden headers are
			// already excluded.
			var tableData = new SampleTableData
			{
				Id = tableId,
				ColumnHeaders = BuildColumnHeaders().ToList(),
				RepOrientation = RepOrientation.RepsAsRows,
				Rows = new List<SampleTableData.Row>()
			};

			foreach (var sample in _sampleContentTable.Samples)
			{
				var sRow = _sampleContentTable[sample];
				var sampleName = GeneratorHelpers.GetSampleName(Context, sample, ZContainerNum);
				var tableRow = CreateSampleContentTableDataRow(_sampleContentTable, sRow, sampleName);
				Log?.Write($"Generated row for Sample group '{sampleName}'", CalculationLogLevel.L2Debug);
				tableData.Rows.Add(tableRow);
			}

			Log?.Write($"Generated {tableData.Rows.Count} row{(tableData.Rows.Count == 1 ? "" : "s")}", CalculationLogLevel.L2Debug);
			yield return tableData;
		}

		private IEnumerable<SampleTableData.Header> BuildColumnHeaders()
		{
			// Add main column

			yield return new SampleTableData.Header
			{
				HeaderName = "Sample"
			};

			// Add extra columns

			var headers = _sampleContentTable.Headers.Where(h => h.Included);
			foreach (var header in headers)
			{
				yield return new SampleTableData.Header
				{
					HeaderName = header.Name
				};
			}
		}

		/// <summary>
		/// The first cell always holds the sample name. The row's other cells follow the order of
		/// sRow.Columns.
		/// </summary>
		private SampleTableData.Row CreateSampleContentTableDataRow(SampleContent table, SampleContent.SampleTableRow sRow, string sampleName)
		{
			var row = new SampleTableData.Row
			{
				Cells = new List<Cell>(),
				BackgroundColor = sRow.Background
			};

			// Add main cell
			var mainCell = new Cell(sampleName, false, null)
			{
				SampleIconColor = sRow.SampleIconColor, SampleIconType = table.SampleIconType, HasSampleIcon = table.IncludeSampleIcons
			};
			row.Cells.Add(mainCell);

			// Add extra cells
			foreach (var column in sRow.Columns)
			{
				var headerId = column.HeaderId;
				// Columns whose header is not found or is excluded get no cell, so each row
				// carries cells only for included headers.
				var header = table.Headers.FirstOrDefault(x => x.Id == headerId);
				if (header is not { Included: true })
					continue;

				var item = new Cell();
				var faststat = column.IsDouble ? DataDoubleFormatting.Format(column.DoubleValue) : column.StringValue;
				var isFaststatNullOrEmpty = string.IsNullOrEmpty(faststat);

				// An empty value is shown as "Flagged", while the Rep still receives the original
				// emptiness flag.
				if (isFaststatNullOrEmpty && string.IsNullOrEmpty(faststat))
				{
					faststat = "Flagged";
				}

				ReplicateStyle style;
				if (column.IsError)
				{
					// Error values are wrapped in braces and shown in red with no background, so
					// 1.5 appears as "{1.5}".
					faststat = "{" + faststat + "}";
					style = new ReplicateStyle("Red", null);
				}
				else
				{
					style = new ReplicateStyle(column.Foreground, column.Background);
				}

				var rep = new Rep(faststat, isFaststatNullOrEmpty)
				{
					Style = style,
					StockImage = column.StockImage
				};
				item.Reps.Add(rep);
				row.Cells.Add(item);
			}

			return row;
		}
	}
}
