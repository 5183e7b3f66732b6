// Stand-in for the COM class ImportScript of the legacy instrument software's type library MIMPORTSLib (no COM here): it keeps
// the script and the data file given; the legacy import script language is not run here, so no file is compatible with a
// script and nothing is imported.
namespace MIMPORTSLib
{
    public class ImportScript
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
