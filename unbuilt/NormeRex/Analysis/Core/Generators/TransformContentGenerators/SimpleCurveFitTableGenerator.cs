/*
 * Builds one curve-fit result table whose columns follow FormatParametersOrder. Each cell comes
 * from either a string column or a formatted doubles column. Report settings are applied to the
 * table once, in the constructor, and they change the table object that was passed in. Doubles
 * columns named "Value" and "+/- Error" use the table's own formatting type and precision, while
 * other doubles columns use the default formatting. The first row can be bolded, and an element
 * alignment is copied over when one is present.
 */
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NumericalFormatting = NormeRex.Data.Xml.NumericalFormatting;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using System.Collections.Generic;
using System.Linq;
using DataDoubleFormatting = NormeRex.Data.DoubleFormatting;

namespace NormeRex.Analysis.Core.Generators.TransformContentGenerators
{
	internal class SimpleCurveFitTableGenerator : TransformContentGeneratorBase
	{
		private readonly SimpleCurveFitTable _simpleTable;

		/// <summary>
		/// Columns named here are shown as whole numbers with the "#" format, so 2.6 shows as "3"
		/// and 0 shows as an empty string.
		/// </summary>
		private readonly string[] _indexerColumnsNames = new[] { "Rank" };
		private readonly string DecimalPlacesString = "DecimalPlaces";

		public SimpleCurveFitTableGenerator(IGeneratorContext generatorContext, ICalculationLoggerBase logger, TransformContentReportContent contentItem, SimpleCurveFitTable simpleTable, int zContainerNum)
			: base(generatorContext, logger, contentItem, zContainerNum)
		{
			// Settings are applied before any generation, so DoGenerate always sees the adjusted
			// table.
			_simpleTable = RestoreSettings(contentItem, simpleTable);
		}

		protected override IEnumerable<ITableData> DoGenerate(string transformContentId)
		{
			var tableData = new SampleTableData
			{
				Id = transformContentId + _simpleTable.ID,
				ColumnHeaders = _simpleTable.Headers.Select(s => new SampleTableData.Header { HeaderName = s }).ToList(),
				AutoFitExcel = true
			};

			var rows = new List<SampleTableData.Row>();

			// The row count comes from the first doubles column. DoublesColumns must therefore be
			// non-empty, and every listed column must have at least that many entries.
			var rowCount = _simpleTable.DoublesColumns.First().Value.Count;

			for (var i = 0; i < rowCount; i++)
			{
				var columnValues = new List<string>();
				// A name found in StringColumns is used as a string even if it also appears among
				// the doubles. A name found in neither produces no cell, which shortens that row.
				foreach (var paramName in _simpleTable.FormatParametersOrder)
				{
					if (_simpleTable.StringColumns.TryGetValue(paramName, out var stringColumnValues))
					{
						columnValues.Add(stringColumnValues[i]);
					}
					else if (_simpleTable.DoublesColumns.ContainsKey(paramName))
					{
						if (_indexerColumnsNames.Contains(paramName))
						{
							columnValues.Add(_simpleTable.DoublesColumns[paramName][i].ToString("#"));
						}
						else
						{
							columnValues.Add(FormatValue(_simpleTable.DoublesColumns[paramName][i], paramName, _simpleTable));
						}
					}
				}

				rows.Add(new SampleTableData.Row
				{
					Cells = new List<Cell>(columnValues.Select(x => new Cell(x, false, null)))
				});
			}

			Log?.Write($"Generated {rows.Count} row{(rows.Count == 1 ? "" : "s")}", CalculationLogLevel.L1Decision);

			if (_simpleTable.FirstRowIsBold)
			{
				var firstRow = rows.FirstOrDefault();
				if (firstRow != null)
					firstRow.IsBold = true;
			}

			Log?.Write($"First Row Is Bold: {_simpleTable.FirstRowIsBold}", CalculationLogLevel.L1Decision);

			tableData.Rows = rows;

			if (_simpleTable.ElementAlignment != null)
			{
				tableData.ElementAlignment = _simpleTable.ElementAlignment;
			}

			yield return tableData;
		}

		private string FormatValue(double value, string valueName, SimpleCurveFitTable simpleTable)
		{
			var formattingConfig = GetFormatting(valueName, simpleTable);
			return DataDoubleFormatting.Format(value, formattingConfig);
		}

		private NumericalFormatting GetFormatting(string valueName, SimpleCurveFitTable simpleTable)
		{
			// Column names other than "Value" and "+/- Error" keep the default formatting.
			var formattingConfig = DataDoubleFormatting.DefaultMtaFormatting;

			switch (valueName)
			{
				case "Value":
					if (!string.IsNullOrWhiteSpace(simpleTable.ValueFormattingType))
					{
						// Only the exact string "DecimalPlaces" changes the type. Any other
						// non-blank type keeps the default type but still applies the configured
						// precision.
						if (simpleTable.ValueFormattingType == DecimalPlacesString)
						{
							formattingConfig.Type = NumericalFormattingType.DecimalPlaces;
						}

						formattingConfig.Precision = simpleTable.ValueFormattingPrecision;
					}

					break;
				case "+/- Error":
					if (!string.IsNullOrWhiteSpace(simpleTable.ErrorFormattingType))
					{
						if (simpleTable.ErrorFormattingType == DecimalPlacesString)
						{
							formattingConfig.Type = NumericalFormattingType.DecimalPlaces;
						}

						formattingConfig.Precision = simpleTable.ErrorFormattingPrecision;
					}

					break;
			}

			return formattingConfig;
		}

		private SimpleCurveFitTable RestoreSettings(TransformContentReportContent contentSettings, SimpleCurveFitTable simpleTable)
		{
			// When the content is null or not included, the table is returned with its settings
			// unchanged.
			if (contentSettings != null && contentSettings.Include)
			{
				if (contentSettings.Setting != null)
				{
					foreach (var setting in contentSettings.Setting)
					{
						// Values in 0..255 are passed as bytes, so "3" becomes byte 3, while "300"
						// or "true" are passed as strings.
						if (byte.TryParse(setting.Value, out var byteValue))
						{
							simpleTable.SetProperty(setting.Property, byteValue);
						}
						else
						{
							simpleTable.SetProperty(setting.Property, setting.Value);
						}
					}
				}
			}

			return simpleTable;
		}
	}
}
