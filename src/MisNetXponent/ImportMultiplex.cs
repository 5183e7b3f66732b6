/*
 * Reads an xPONENT CSV export and loads the Median block's per-well analyte values into an
 * IReadings collection. SetupLines checks the file and fills the shared fields: the file's lines,
 * plate width and height, where the Median block starts and the analyte names. IsCompatible runs
 * it and reports the layout and analyte count. Import reuses the cached lines when they are
 * already set, so calling IsCompatible first avoids reading the file twice. Import then walks the
 * rows below the block's header until a blank line, adding one endpoint per analyte per well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MisNet;
using MCREADINGSLib;
using System.IO;


namespace MisNetXponent
{
	public class ImportMultiplex : IMisNetBridge
	{
        public const bool ImportAnalytesPerMatrix = false;

		List<AdditionalParam> _additionalParams;

        string[] _lines;
        int _medianBlockStartIndex;
        string[] _analyteNames;
        int _layoutWidth, _layoutHeight, _numAnalytes;

        private bool SetupLines(string toImportFilePath)
        {
            _lines = File.ReadAllLines(toImportFilePath);

            if (!_lines[0].Contains("xPONENT"))
                return false;

            string sProtocolPlate = _lines.FirstOrDefault(x => x.StartsWith("\"ProtocolPlate\""));

            if (sProtocolPlate == null)
                return false;

            if (sProtocolPlate.Contains("\"96\""))
            {
                _layoutWidth = 12;
                _layoutHeight = 8;
            }
            else if (sProtocolPlate.Contains("\"384\""))
            {
                _layoutWidth = 24;
                _layoutHeight = 16;
            }
            else
                return false;

            _medianBlockStartIndex = _lines.IndexWhere(x => x == "\"DataType:\",\"Median\"");

            if (_medianBlockStartIndex == -1)
                return false;

            var sAnalyteTest = _lines[_medianBlockStartIndex + 1];
            var sAnalyteTestParts = SplitLine(sAnalyteTest);

            // The header row must begin with Location and Sample and end with Total Events. Every
            // cell between them is taken as an analyte name, so a header with only those three
            // cells yields zero analytes.
            if (sAnalyteTestParts[0] != "Location" ||
                sAnalyteTestParts[1] != "Sample" ||
                sAnalyteTestParts[sAnalyteTestParts.Length-1] != "Total Events")
                return false;

            List<string> analytes = new List<string>();

            for (int i = 2; i < sAnalyteTestParts.Length-1; i++)
            {
                string sAnalyte = sAnalyteTestParts[i];

                analytes.Add(sAnalyte);
            }

            _analyteNames = analytes.ToArray();
            _numAnalytes = _analyteNames.Length;

            return true;
        }



        private static string[] SplitLine(string line)
        {
            // Splitting on quotes and commas also breaks a quoted cell that holds a comma. Empty
            // pieces are dropped, so an empty cell vanishes and shifts the indexes of later cells.
            return line.Split(new char[] { '"', ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public bool Import(IReadings readings, string toImportFilePath, string importScriptText, out string[] definedMatrixNames)
        {
			if (_lines == null)
			{
				if (!SetupLines(toImportFilePath))
				{
					definedMatrixNames = null;
					return false;
				}
			}

            // This list is rebuilt on each call, and AdditionalParams returns null until Import
            // has run.
            _additionalParams = new List<AdditionalParam>()
            {
				new AdditionalParam("FileName", "File", toImportFilePath),
			};

        #region Import data
            // start import
			definedMatrixNames = new string[] { "Median" };
			int linesIndex = _medianBlockStartIndex + 2;

            while (_lines[linesIndex] != "")
            {
                string[] lineParts = SplitLine(_lines[linesIndex]);
                // A Location cell like 1(1,A1) splits into 1(1 and A1). Index 1, trimmed of its
                // parenthesis, gives the well ID A1, and the analyte values start at index 3 after
                // the sample, one later than in the header.
                string wellIDString = lineParts[1].TrimEnd(new char[] { ')' });

                int pos = WellIdHelpers.ConvertWellIdToPos(wellIDString, _layoutWidth, _layoutHeight) - 1;

                for (int i = 0; i < _numAnalytes; i++)
                {
					double dataValue = double.Parse(lineParts[3 + i]);

					ReadingsHelpers.AddEndpoint(readings, dataValue, i, 0, pos);
                }

                linesIndex++;
            }
			return true;
			#endregion
        }

		public bool IsCompatible(string toImportFilePath, string importScriptText, out ImportInfo importInfo)
        {
			importInfo = null;
			if (!SetupLines(toImportFilePath))
				return false;

            const int denominatorColIndex = 0;
            int numeratorColIndex = 1;
			int numMatrixGroups = _analyteNames.Length;

            importInfo = new ImportInfo(numeratorColIndex, _layoutWidth, _layoutHeight, numMatrixGroups, denominatorColIndex, true);

            return true;
		}
        public List<AdditionalParam> AdditionalParams
        {
            get { return _additionalParams; }
        }
    }
}
