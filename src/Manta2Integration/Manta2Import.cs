/*
 * Imports one raw data file by trying a list of import scripts in array order through a single COM
 * importer, and keeps the results that pass every check. Callers set TemplateToUse or
 * AssayProtocol, and optionally RemoveMISWithOnlyOneReading, before calling SearchAndImport or
 * SearchAndImportFindFirst. For each script the importer must load it, report compatibility, match
 * the template's width and height, and import successfully. The imported plates data then either
 * takes the template directly or is validated against the assay's Manta usage by
 * CompareImportWithAssayAndUpdateMLO. ResultMsg and ResultCode are state shared by both methods
 * and hold the outcome of the last search.
 */
using System;
using System.Diagnostics;
using System.Net.Mail;
using System.IO;
using System.Collections.Generic;
using MIMPORTSLib;
using MATRIXDATALib;
using MASSDATALib;
using XmlToExcel;
using QuavaRia;

namespace Manta2Integration
{
    public class Manta2Import
    {
        /// <summary>
        /// Script file paths, tried in array order, so their order decides which result
        /// SearchAndImportFindFirst returns.
        /// </summary>
        string[] strIScripts;
        string strFilenameRawData; // e.g. test1.tar
        /// <summary>
        /// Outcome of the last search; the code is 0 when at least one result was kept.
        /// </summary>
        string strResultMsg;
        int iResultCode;

        AssayProtocol assayProtocol;
        TEMPLATESLib.Template templateToUse = null;
        /// <summary>
        /// When true, which is the default, single-reading results are dropped, but only if a
        /// result with more readings was also found.
        /// </summary>
        bool removeMISWithOnlyOneReading = true;

        /// <summary>
        /// The checks here are Debug.Assert only, so release builds accept any arguments; an empty
        /// script list runs no scripts and yields no results.
        /// </summary>
        public Manta2Import(string[] strIScripts, string strFilenameRawData )
        {
            Debug.Assert(!String.IsNullOrEmpty(strFilenameRawData));
            Debug.Assert(System.IO.File.Exists(strFilenameRawData));
            Debug.Assert(strIScripts.Length > 0);

            this.strIScripts = strIScripts;
            this.strFilenameRawData = strFilenameRawData;
            this.iResultCode = 0;
            this.strResultMsg = "";
        }

        public bool RemoveMISWithOnlyOneReading
        {
            get
            {
                return removeMISWithOnlyOneReading;
            }
            set
            {
                removeMISWithOnlyOneReading = value;
            }
        }

        public string ResultMsg
        {
            get
            {
                return strResultMsg;
            }
        }
        public int ResultCode
        {
            get
            {
                return iResultCode;
            }
        }

        /// <summary>
        /// When set, scripts whose plate width or height differ from this template are skipped, and
        /// the template is applied to each accepted import.
        /// </summary>
        public TEMPLATESLib.Template TemplateToUse
        {
            get
            {
                return templateToUse;
            }
            set
            {
                templateToUse = value;
            }
        }

        // In place of TemplateToUse
        public MASSDATALib.AssayProtocol AssayProtocol
        {
            // Changing this after a search does not replace a template already derived from an
            // earlier protocol, because derivation happens only while TemplateToUse is null.
            get
            {
                return assayProtocol;
            }
            set
            {
                assayProtocol = value;
            }
        }

        ///**************************************************************
        /// <summary>
        /// Tries to import the raw data using the imports scripts.
        /// Finds the first one that works
        /// </summary>
        /// <returns>null iff importing fails</returns>
        public Manta2ImportResult? SearchAndImportFindFirst()
        {
            // Passing false stops the search at the first accepted script, so the list holds at
            // most one result and the single-reading filter can never apply here.
            List<Manta2ImportResult> lst = SearchAndImport(false);
            if (lst.Count == 0)
            {
                return null;
            }
            else
            {
                return lst[0];
            }
        }

        ///**************************************************************
        public List<Manta2ImportResult> SearchAndImport(bool bFindAll)
        {
            // The message is cleared so that, if nothing is found, the code can tell whether a
            // failed assay comparison has already written a more specific message; the code is not
            // reset here.
            this.strResultMsg = "";
            if (this.templateToUse == null && assayProtocol != null)
            {
                // The derived template is stored in the field, so it is reused by later searches
                // on this instance.
                this.templateToUse = Manta2Helpers.GetTemplateFromAssayProtocol(this.assayProtocol);
            }

            List<Manta2ImportResult> lsResults = new List<Manta2ImportResult>();
            // One importer instance, created from its COM ProgID, is reused for every script.
            IImportScript import = COMHelpers.COMCreateObject("MImports.ImportScript") as IImportScript;
            Debug.Assert(import != null);
            if (import == null)
            {
                throw new JalraliaException("Could not create Manta Importer (MImports.ImportScript)");
            }

            // The data file is loaded once, before the loop; every script then runs against the
            // same loaded data.
            bool opened = import.LoadDataFileToImport(this.strFilenameRawData);
            if (!opened)
            { // File was probably corrupt...
                throw new FileLoadException("Could not open uploaded raw data file", strFilenameRawData);
            }

            bool anyWithOneReadingImported = false;
            bool anyWithMoreReadingsImported = false;

            // A script that fails to load, reports incompatibility or has the wrong plate size is
            // skipped without a message, and the loop moves on.
            foreach (string strIScriptFile in this.strIScripts)
            {
                if (import.Load(strIScriptFile))
                {
                    if (import.CheckIsCompatible())
                    {
                        bool okSoFar = true;
                        if (this.templateToUse != null)
                        {
                            // For example, a template 12 wide and 8 high skips a script that
                            // reports a plate 24 wide and 16 high.
                            if (templateToUse.Width != import.PlateWidth || templateToUse.Height != import.PlateHeight)
                            {
                                okSoFar = false;
                            }
                        }

                        if (okSoFar)
                        {
                            bool didImport = false;
                            try
                            {
                                System.Diagnostics.Trace.Write("\r\n\t\t\tImporting with " + strIScriptFile);

                                // Any exception from the importer is rethrown as a
                                // JalraliaException, which aborts the whole search rather than
                                // just skipping this script.
                                didImport = import.DoImport2();
                            }
                            catch (Exception)
                            {
                                // Breaks into the debugger in debug builds before the rethrow; the
                                // original exception is not attached to the new one.
                                Debug.Assert(false);
                                throw new JalraliaException("Error with MImport module - check using build 442 or later");
                            }
                            if (didImport)
                            {
                                // If the imported object is not PlatesData, the cast yields null
                                // and this script is skipped without a message.
                                PlatesData platesDataImported = import.DoImport2PlatesData as PlatesData;

                                if (platesDataImported != null)
                                {
                                    bool bValid;
                                    // Without an assay protocol, any successful import is accepted
                                    // as is.
                                    if (this.assayProtocol == null)
                                    {
                                        bValid = true;
                                        if (templateToUse != null)
                                        {
                                            platesDataImported.UpdateTemplate(templateToUse);
                                        }
                                    }
                                    else
                                    {
                                        // this may alter the platesData template
                                        bValid = CompareImportWithAssayAndUpdateMLO((MHLDLib.IReadConfigurationMantaUsage)import.ImportedMantaUsage, platesDataImported);
                                    }
                                    if (bValid)
                                    { // This is the one we want
                                        Manta2ImportResult result = new Manta2ImportResult();
                                        result.PlatesData = platesDataImported;
                                        // The same usage object that was passed to the comparison
                                        // is stored with the result.
                                        result.MantaUsage = (MHLDLib.IReadConfigurationMantaUsage)import.ImportedMantaUsage;
                                        result.MISFile = strIScriptFile;
                                        result.Imported = true;
                                        result.NumReadingsImported = import.NumReadingsImported;

                                        // A reading count of 0 sets neither flag, so such results
                                        // are never removed by the filter below.
                                        if (result.NumReadingsImported == 1)
                                        {
                                            anyWithOneReadingImported = true;
                                        }
                                        else if (result.NumReadingsImported > 1)
                                        {
                                            anyWithMoreReadingsImported = true;
                                        }

                                        lsResults.Add(result);

                                        if (!bFindAll)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // For example, results with 1, 3 and 1 readings leave only the 3-reading result, while
            // results with 1 and 1 readings are both kept because nothing had more readings.
            if (this.removeMISWithOnlyOneReading)
            {
                if (anyWithOneReadingImported && anyWithMoreReadingsImported)
                {
                    Debug.Assert(lsResults.Count >= 2);
                    lsResults.RemoveAll(val =>
                    {
                        if (val.NumReadingsImported == 1)
                        {
                            System.Diagnostics.Trace.Write("\r\n\t\t\tRejecting " + val.MISFile + " because it has only 1 imported reading.");
                        }
                        return val.NumReadingsImported == 1;
                    }
                    );
                    Debug.Assert(lsResults.Count > 0);
                }
            }

            if (lsResults.Count == 0) // Either failed to open the file or incorrect template or whatever...
            {
                // If a rejecting comparison has already set a message and code, they are kept, and
                // the last one written wins; otherwise the generic unsupported-file message is
                // used.
                if (strResultMsg.Length == 0)
                {
                    strResultMsg = "This type of file is not currently supported.  We will investigate this and notify you when the site can work with this type of file.  ";
                    iResultCode = (int)QuavaRia.ResultCode.IncorrectMantaDaqForAssayCannotUse;

                }
            }
            else
            {
                // For example, two kept results give "2 MIS found."; the code becomes 0 even if an
                // earlier script's comparison had set an error code.
                strResultMsg = lsResults.Count.ToString() + " MIS found.";
                iResultCode = 0;
            }
            return lsResults;
        }

        ///**************************************************************
        private bool CompareImportWithAssayAndUpdateMLO(MHLDLib.IReadConfigurationMantaUsage mantaUsageImported,
            PlatesData platesDataImported)
        {
            // Returns whether the imported data can be used for the assay, and writes the message
            // and code when it cannot. CompareForDAQChange fills msg with the detail that is
            // appended to the user-facing message.
            Debug.Assert(this.assayProtocol != null);
            Debug.Assert(this.templateToUse != null);
            bool bResult = false;
            MHLDLib.IReadConfigurationMantaUsage mantaUsageAssay = (MHLDLib.IReadConfigurationMantaUsage)assayProtocol.MantaUsage;
            string msg = "";
            if (!mantaUsageAssay.CompareForDAQChange(mantaUsageImported, ref msg))
            { // Error - mantaUsage incompatible

                // Don't use this electrode for this assay
                this.strResultMsg = "The data was successfully imported, however it does not match the type required by this assay so it cannot be used in the analysis.  " +
                    "Specifically: " + msg;
                this.iResultCode = (int)QuavaRia.ResultCode.WrongElectrodeForAssay;
                bResult = false;
            }
            else
            { // Electrode compatible with assay.
                int numPlates = platesDataImported.GetNumPlates();
                // A multiple-plate template accepts any plate count; CheckMLO receives the
                // template and the minimum of the imported usage's plate range.
                if (this.templateToUse.IsMultiplePlate)
                {
                    Manta2Helpers.CheckMLO(this.templateToUse, mantaUsageImported.RangeNoPlatesMin);

                    bResult = true;
                }
                else
                {
                    // A single-plate template needs exactly one plate. For example, 3 plates gives
                    // the WrongNumberOfPlatesInRawDataFile code with "3 plates" in the message,
                    // and 0 plates gives the generic cannot-use code.
                    if (numPlates == 1)
                    {
                        bResult = true;
                    }
                    else
                    {
                        bResult = false;

                        if (numPlates > 1)
                        {
                            this.strResultMsg = "The data was successfully imported, however " + numPlates.ToString() + " plates worth of data were imported " +
                                "whereas this assay is designed for only one plate. ";
                            this.iResultCode = (int)QuavaRia.ResultCode.WrongNumberOfPlatesInRawDataFile;
                        }
                        else
                        {
                            this.strResultMsg = "The data could not be imported for use with this assay. Our experts will look into this for you. ";
                            this.iResultCode = (int)QuavaRia.ResultCode.IncorrectMantaDaqForAssayCannotUse;
                        }
                    }
                }

                // Update TEMPLATE so have correct concentrations, although the template plate layouts will be different
                platesDataImported.UpdateTemplate(templateToUse);
            }
            return bResult;
        }

    }
}
