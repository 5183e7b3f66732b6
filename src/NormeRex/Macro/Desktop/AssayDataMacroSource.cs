/*
 * Publishes three path macros for the assay data: the data root under the application context, and
 * the results and reports folders under their own contexts. The constructor stores the required
 * assay data object, then fills the base class's type map with one single-macro sequence per
 * context. Each macro carries a getter method rather than a fixed string, and that getter reads
 * its path from the assay data.
 */
using System;
using System.Collections.Generic;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Macro.Desktop
{
	using M = MacroContextTypes;
	
	public class AssayDataMacroSource : TypedMacroSourceBase
	{
		private const string MacroNameRoot = "AssayDataFolderRoot";
		private const string MacroDescrRoot = "The Assay Data Folder Root path";
		private const string MacroNameResults = "MyResultsFolder";
		private const string MacroDescrResults = "Current Results folder full path as configured in NormeRex Explorer.";
		private const string MacroName_Reports = "MyReportsFolder";
		private const string MacroDescrReports = "Current Reports folder full path as configured in NormeRex Explorer.";
		
		private readonly IAssayData _assayData;
		
		public AssayDataMacroSource(IAssayData assayData, ILog log)
			: base(log)
		{
			// Throws before any map entry is set, so a missing assay data object never leaves the
			// source half filled.
			_assayData = assayData != null ? assayData : throw new  ArgumentNullException(nameof(assayData));
			TypesMap[M.Application] = GetFixed(yieldApplication());
			TypesMap[M.ResultsFolder] = GetFixed(yieldResults());
			TypesMap[M.ReportsFolder] = GetFixed(yield_Reports());
		}

		private IAssayData AssayData { get { return _assayData; } }
		
		/// <summary>
		/// As an iterator, this builds no macro until the sequence is enumerated, and it builds a
		/// new one on each enumeration.
		/// </summary>
		private IEnumerable<IMacro> yieldApplication()
		{
			yield return new EvaluatedMacro(MacroNameRoot, MacroDescrRoot, getRootPath, null, true);
		}
		
		private string getRootPath()
		{
			return AssayData != null ? AssayData.DataRootFilePath : null;
		}
		
		private IEnumerable<IMacro> yieldResults()
		{
			yield return new EvaluatedMacro(MacroNameResults, MacroDescrResults, getResults, null, true);
		}
		
		private string getResults()
		{
			return AssayData != null ? AssayData.ResultsFolderPath : null;
		}
		
		private IEnumerable<IMacro> yield_Reports()
		{
			yield return new EvaluatedMacro(MacroName_Reports, MacroDescrReports, get_Reports, null, true);
		}
		
		private string get_Reports()
		{
			return AssayData != null ? AssayData.ReportsFolderPath : null;
		}
	}
}
