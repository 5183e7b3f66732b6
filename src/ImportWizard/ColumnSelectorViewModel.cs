/*
 * Tracks which spreadsheet columns the user selects in the preview and which delimiter should join
 * them. Each selection change rebuilds the set of column indexes and a CSV string of column
 * letters. GetJoinByDelimiter turns the chosen delimiter name into an escaped join string, and
 * uses the free-text input when "Other" is chosen.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Controls;

namespace ImportWizard
{
	/// <summary>
	/// View-model выбора колонок и разделителя для файла в предпросмотре.
	/// </summary>
	class ColumnSelectorViewModel : WorkbookSelectorViewModelBase
	{
		private const string otherDelimsReferenceStr = "Other";

		private readonly IEnumerable<string> delimiters;
		/// <summary>
		/// Maps each delimiter name shown to the user to its join text. The empty value for the
		/// Other entry is never read, because GetJoinByDelimiter takes OtherDelimiterInput for that
		/// key instead.
		/// </summary>
		private readonly Dictionary<string, string> delimsToCharsMapping = new Dictionary<string, string>
		{
			{ "Semicolon", ";" },
			{"Comma", "," },
			{"Space", " " },
			{otherDelimsReferenceStr, "" }
		};
		readonly HashSet<int> selectedColumnsIndexesSet = new HashSet<int>();
		private string selectedColumns;
		private string selectedDelimiter;
		private string otherDelimiterInput;

		public ColumnSelectorViewModel(
			ISandboxBuilder sandboxBuilder,
			ILog log
			) : base(sandboxBuilder, log)
		{
			delimiters = delimsToCharsMapping.Keys;
            // Defaults to the third key, Space, because entries are only ever added, in
            // initializer order.
            SelectedDelimiter = delimsToCharsMapping.Keys.ElementAtOrDefault(2);
		}

		public IEnumerable<string> Delimiters => delimiters;

		private HashSet<int> SelectedColumnsIndexesSet => selectedColumnsIndexesSet;

		public IEnumerable<int> SelectedColumnsIndexes => SelectedColumnsIndexesSet;

		public string SelectedColumns
		{
			get => selectedColumns;
			set => Set(ref selectedColumns, value, nameof(SelectedColumns));
		}

		/// <summary>
		/// True only with two or more distinct column indexes. It has no setter, so
		/// OnSelectionChanged raises its change notice itself.
		/// </summary>
		public bool DelimiterSelectionAvailable => SelectedColumnsIndexesSet.Count > 1;

		public string SelectedDelimiter
		{
			get => selectedDelimiter;
			set => Set(ref selectedDelimiter, value, nameof(SelectedDelimiter));
		}

		public string OtherDelimiterInput { get => otherDelimiterInput; set => otherDelimiterInput = value; }

		public void InitializeFrom(IImportFile file)
		{
			Init(file);
		}

		/// <summary>
		/// Метод формирует строку с разделителем на основе выбранного типа разделителя
		/// </summary>
		/// <returns>Строка-разделитель</returns>
		public string GetJoinByDelimiter()
		{
			var joinBy = otherDelimsReferenceStr == SelectedDelimiter
				? OtherDelimiterInput
				: delimsToCharsMapping[SelectedDelimiter];
			return NormeRex.Data.StringHelpers.EscapeDataString(joinBy);
		}

		protected override void OnSelectionChanged(RangeSelectionChangedEventArgs e)
		{
			SelectedColumnsIndexesSet.Clear();

			var uniqueColumns = new HashSet<string>();

			foreach (IRange range in e.RangeSelection.Columns)
			{
				// Skips the first character of the address and keeps the letters after it, so
				// $C$1:$C$20 yields C.
				var row = new string(range.Address.Skip(1).TakeWhile(char.IsLetter).ToArray());
				uniqueColumns.Add(row);
				SelectedColumnsIndexesSet.Add(range.Column);
			}

			RaisePropertyChanged("DelimiterSelectionAvailable");
			SelectedColumns = CsvFormatter.ConvertToCsv(uniqueColumns);
		}
	}
}
