/*
 * Holds one accepted import built by Manta2Import.SearchAndImport: the imported plates data, the
 * Manta usage the importer reported, the script file that produced it, an imported flag and the
 * number of readings. Because it is a struct, SearchAndImportFindFirst can return it as a nullable
 * value.
 */
using MIMPORTSLib;

namespace Manta2Integration
{
    public struct Manta2ImportResult
    {
        MHLDLib.IReadConfigurationMantaUsage mantaUsage;
        MATRIXDATALib.PlatesData platesData;
        string strIScriptFile;
        bool bImported;
        int numReadingsImported;

        public MHLDLib.IReadConfigurationMantaUsage MantaUsage
        {
            get
            {
                return mantaUsage;
            }
            set
            {
                mantaUsage = value;
            }
        }

        public MATRIXDATALib.PlatesData PlatesData
        {
            get
            {
                return platesData;
            }
            set
            {
                platesData = value;
            }
        }

        public string MISFile
        {
            get
            {
                return strIScriptFile;
            }
            set
            {
                strIScriptFile = value;
            }
        }

        public bool Imported
        {
            get
            {
                return bImported;
            }
            set
            {
                bImported = value;
            }
        }

        /// <summary>
        /// A count of 1 marks a result that SearchAndImport may drop when results with more
        /// readings exist; a count of 0 is never dropped.
        /// </summary>
        public int NumReadingsImported
        {
            get
            {
                return numReadingsImported;
            }
            set
            {
                numReadingsImported = value;
            }
        }
    }
}
