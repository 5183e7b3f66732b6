/*
 * Sets up a SeriesTableEditor from a ParamTableDetails. InitializeCommonSettings copies titles,
 * inline flags, column types, repeat, series options and number formatting from the details.
 * UpdateContext uses a layout and container count to build table data, then sets the row count,
 * the left-column colors and the left-column name. Both methods write LeftColumnData and
 * LeftColumnType, so whichever runs last decides them.
 */
using BuildInfo;
using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.Helpers;
using System.Linq;

namespace NormeRex.Desktop.Controls
{
	public static class SeriesEditorExtensions
	{
		public static void UpdateContext(this SeriesTableEditor tableEditor, ParamTableDetails details, Data.Layout.LayoutDetails.Layout layout, int numContainers)
		{
			// With no layout the method returns at once, so row count, colors and left column keep
			// their earlier values.
			if (layout == null)
			{
				return;
			}

			var tableData = new TableDataBuilder().Build(new SampleDataContextSlim(layout, numContainers), details, StringArrayHolder.Names);
			tableEditor.NumRows = tableData.Values.Count();
			tableEditor.LeftColumnColors = tableData.Color;
			// NameBase wins whenever it is non-null, even when it is empty; the built table name
			// is used only when NameBase is null.
			string name = details.NameBase ?? tableData.Name;

			// A name that reads as CSV in the current culture makes the left column Special; any
			// other name makes it Manual. The name is stored either way.
			if (CsvFormatter.IsCsv(name, CultureHolder.Culture))
			{
				tableEditor.LeftColumnType = Data.Series.LeftColumnType.Special;
				tableEditor.LeftColumnData = name;
				return;
			}

			tableEditor.LeftColumnType = Data.Series.LeftColumnType.Manual;
			tableEditor.LeftColumnData = name;
		}

		public static void InitializeCommonSettings(this SeriesTableEditor tableEditor, ParamTableDetails details)
		{
			tableEditor.LeftColumnTitle = details.NameTitle;
			tableEditor.RightColumnTitle = details.DataTitle;
			tableEditor.NameInline = details.NameInline;
			tableEditor.DataInline = details.DataInline;
			tableEditor.RightColumnType = details.GetRightColumnType();
			tableEditor.EnableRepeat = details.GetEnableRepeat();
			tableEditor.LeftColumnData = details.BuildLeftColumnData();
			tableEditor.LeftColumnType = Data.Series.LeftColumnType.Manual;
			tableEditor.SeriesOptions = details.GetSeriesOptions();
			tableEditor.NumberFormatting = details.GetNumberFormatting();
			tableEditor.NumberFormattingPrecision = details.GetNumberFormattingPrecision();
			tableEditor.AutoResolveSequence = details.AutoResolveSequence;
			tableEditor.SeriesDisabled = details.SeriesDisabled;
			// Dose replicate options are turned on only for the DoseReplicateSampleTableData table
			// type.
			tableEditor.HasDoseReplicateOptions = details.Type == Data.Xml.assaySectionParamTableDataType.DoseReplicateSampleTableData;
		}
	}
}
