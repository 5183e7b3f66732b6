// Stand-in for the COM class ImportScript of the legacy instrument software's type library MIMPORTSLib (no COM here): it keeps
// the script and the data file given; the legacy import script language is not run here, so no file is compatible with a
// script and nothing is imported.
using System;
using System.IO;

namespace MIMPORTSLib
{
    public class ImportScript : IImportScript
    {
        public string ScriptText { get; private set; }

        public string DataFileToImport { get; private set; }

        public string DataToImport { get; set; }

        public string ImportDescription
        {
            get { return ""; }
        }

        public string ImportErrorMsg
        {
            get { return "The legacy instrument software's import scripts are not run here."; }
        }

        public int PlateWidth => 0;

        public int PlateHeight => 0;

        public int NumMatrices => 0;

        public int ReadingType => 0;

        public int NumAdditionalParams => 0;

        public int NumReadingsImported => 0;

        public object DoImport2PlatesData => null;

        public object ImportedMantaUsage => null;

        string IImportScript.this[int lParamNum] => throw new ArgumentOutOfRangeException(nameof(lParamNum));

        public string get_AdditionalParamData(int lParamNum) => throw new ArgumentOutOfRangeException(nameof(lParamNum));

        public string get_AdditionalParamLongName(int lParamNum) => throw new ArgumentOutOfRangeException(nameof(lParamNum));

        public string get_ImportedMatrixName(int lzMatrixNum) => throw new ArgumentOutOfRangeException(nameof(lzMatrixNum));

        public bool Load(string bstrFilename)
        {
            return File.Exists(bstrFilename) && LoadFromBSTR(File.ReadAllText(bstrFilename));
        }

        public bool DoImport2()
        {
            return false;
        }

        public bool LoadFromBSTR(string bstrImportScriptText)
        {
            ScriptText = bstrImportScriptText;
            return true;
        }

        public bool LoadDataFileToImport(string bstrFilename)
        {
            DataFileToImport = bstrFilename;
            return true;
        }

        public bool CheckIsCompatible()
        {
            return false;
        }

        public bool ImportToReadings(int lzPlateNum, object pTemplate, object pMantaUsage, object pReadings)
        {
            return false;
        }
    }
}
