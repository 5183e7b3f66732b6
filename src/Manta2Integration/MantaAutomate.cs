/*
 * Runs an assay calculation from start to finish and writes its report. Callers set file names,
 * data and report options through properties. SetupProtocolResultsAndCalculate then loads the
 * assay protocol, which supplies the template, the transform manager and the usage settings. It
 * fills assayResults either from plates data (a file or an object) or by running the protocol's
 * import script over one raw data file. Calculate applies optional table data, sample ids and
 * flagged wells, then calculates and builds analysis controls from the configured transforms.
 * BuildReport runs that whole chain and writes OutputFilename in the chosen format; the other
 * public methods read results back as endpoint arrays, XML or a parser.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Web;
using QuavaRia;
using DLogs;
using MACONTROLSLib;
using MASSDATALib;
using MCOMMONLib;
using MIMPORTSLib;
using MPARSELib;
using MREPORTLib;
using NORMEREXLINKLib;
using NormeRex.PlugIns;
using ResultsXML;
using TRANSFORMSLib;
using XmlToExcel;

namespace Manta2Integration
{
    public class MantaAutomate
    {
        /// <summary>
        /// Created once in the constructor. It is filled by Init (from plates data or from
        /// readings), then calculated, and every report and XML builder below reads it.
        /// </summary>
        MASSDATALib.AssayResults assayResults;
        /// <summary>
        /// Gets the template in SetupAssayProtocol and receives the generated controls in
        /// SetupAnalysisControls, so setup must run before Calculate.
        /// </summary>
        MACONTROLSLib.AnalysisControlManager analysisControlManager;
        /// <summary>
        /// Set by SetupAssayProtocol from the transform manager's template, which may be the
        /// override MLO. ImportDataDefault reassigns it when ConvertPartialPlate is set, and
        /// SetupSampleIds writes into it.
        /// </summary>
        TEMPLATESLib.Template template;


        /// <summary>
        /// One instance per object, shared by the override MLO load, the default AssayProtocol
        /// getter and any plates-data template that lacks a well types manager.
        /// </summary>
        TEMPLATESLib.WellTypesManager wellTypesManager = new TEMPLATESLib.WellTypesManager();
        /// <summary>
        /// Taken from the loaded protocol; it carries the report image size, the template and the
        /// configured transform collection used by table data, analysis controls and the parser.
        /// </summary>
        TRANSFORMSLib.TransformManager transformManager;
        /// <summary>
        /// Taken from the protocol's MantaUsage; ImportDataDefault reads IsImported,
        /// ImportScriptText and Description from it.
        /// </summary>
        MHLDLib.IReadConfigurationMantaUsage mantaUsage;

        MASSDATALib.AssayProtocol assayProtocol;
        /// <summary>
        /// Either assigned through the PlatesData property or created by LoadPlatesData from
        /// PlatesDataFilename.
        /// </summary>
        MATRIXDATALib.PlatesData platesData;

        string platesDataFilename;
        string rawDataToImportFilename;
        string overrideImportScriptFilename;
        string aprFileName;
        string overrideMLOFilename;
        string outputFilename;
        string reportHelpLinkText;
        string reportHelpLinkUrl;
        string reportAdditionalHtml;

        /// <summary>
        /// The PlatesData setter sets it from the object; otherwise callers must set it. It must be
        /// at least 1 on the plates-data path and exactly 1 on the raw-import path.
        /// </summary>
        int numPlates;
        bool usePlatesData;

        bool reportExcludeTable;

        int graphicWidth;
        int graphicHeight;

        bool reportIncludeMatrix;

        bool reportExcludeStandardsFromTable;
        bool reportOnlyUnknownsInTable;
        string reportCustomGroupTitle;
        string reportFooter;

        /// <summary>
        /// Parallel to transformTableDataTargets: entry i holds the rows for target i.
        /// </summary>
        string[][] transformTableData;
        int[] transformTableDataTargets;

        ReportFormat reportFormat;

        /// <summary>
        /// When true, the raw data file is converted to the template's layout before the import
        /// script reads it.
        /// </summary>
        bool convertPartialPlate;

        // FlaggedPositions - formatted integeer array of well positions where the user wants to 
        // set the status to UserFlagged. This is a 1-based index (0 means none flagged)
        int[] flaggedPositions;

        /// <summary>
        /// Only the analysis control manager and the results object are created here.
        /// outputFilename, the raw data and import script names, the help link text and the
        /// additional HTML stay null until set.
        /// </summary>
        public MantaAutomate()
        {
            analysisControlManager = new AnalysisControlManager();
            assayResults = new AssayResults();

            numPlates = 0;
            usePlatesData = false;
            aprFileName = "";
            overrideMLOFilename = "";
            platesDataFilename = "";

            reportExcludeTable = false;
            reportIncludeMatrix = false;
            reportExcludeStandardsFromTable = false;
            reportOnlyUnknownsInTable = false;
            reportCustomGroupTitle = "";
            reportFooter = "";

            // The default report image size is 480 by 360. SetupAssayProtocol copies it to the
            // transform manager, so changes must be made before setup runs.
            graphicWidth = 480;
            graphicHeight = 360;

            convertPartialPlate = false;
        }

        /// <summary>
        /// If data is set via PlatesData, instead of from RawDataToImportFilename, we don't need to specify a plate name for data layout, as MantaAutomate won't use it. We still need to know the number of plates.
        /// </summary>
        public void SetupProtocolResultsAndCalculate()
        {
            // Must run first, because it sets template, mantaUsage and transformManager, which
            // CheckMLO, LoadPlatesData and the import all read.
            SetupAssayProtocol();
            
            // UsePlatesData selects the data source. The PlatesData setter turns it on; otherwise
            // the raw data file is imported.
            if (UsePlatesData)
            {
                // Compares the template's plate layout against NumPlates, so NumPlates must
                // already be set here, either by the PlatesData setter or directly.
                CheckMLO();

                Debug.Assert(platesDataFilename != null);
                // A non-empty PlatesDataFilename wins over any object already assigned. An empty
                // name means the object set through PlatesData is used, with its template replaced
                // by the protocol's template.
                if (platesDataFilename.Length > 0)
                {
                    LoadPlatesData();
                }
                else
                {
                    Debug.Assert(platesData != null);
                    Debug.Assert(template != null);

                    platesData.UpdateTemplate(template);
                }

                // Plates data whose template has no well types manager gets this object's shared
                // one before Init reads it.
                CheckPlatesDataWTM(platesData);
                Debug.Assert(NumPlates >= 1);

                assayResults.Init(assayProtocol, platesData);
            }
            else
            {
                // The raw-import path handles exactly one plate and needs an existing file name.
                Debug.Assert(RawDataToImportFilename != null);
                Debug.Assert(RawDataToImportFilename.Length > 0);
                Debug.Assert(NumPlates == 1);

                ImportDataDefault();
            }

            // Calculation happens here, so callers of this method do not call Calculate again.
            Calculate();
        }

        /// <summary>
        /// WTM is the WellTypesManager and is only valid for a loaded TEMPLATE. New templates (typically created as derived products from existing ones, will need WTM assigned.
        /// </summary>

        void CheckPlatesDataWTM(MATRIXDATALib.PlatesData pd)
        {
            // Throws through AssertAndThrow when the plates data has no template of the expected
            // type, before anything is assigned.
            TEMPLATESLib.Template template = pd.Template as TEMPLATESLib.Template;
            ExceptionHelpers.AssertAndThrow(template != null, "The Template property is not setup in PlatesData.");

            // shouldSet starts true, so if reading WellTypesManager throws, the exception is
            // swallowed and the finally block still assigns the shared manager. An existing
            // manager is left in place; a missing or failing one is replaced.
            bool shouldSet = true;
            try
            {
                if ((template.WellTypesManager as TEMPLATESLib.WellTypesManager) != null)
                {
                    shouldSet = false;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (shouldSet)
                {
                    Debug.Assert(wellTypesManager != null);
                    template.WellTypesManager = wellTypesManager;
                }
            }
        }

        /// <summary>
        /// Each call makes a fresh well types manager for the new template, separate from any
        /// instance's shared one.
        /// </summary>
        static public TEMPLATESLib.Template CreateNewTemplate()
        {
            TEMPLATESLib.WellTypesManager wellTypesManager = new TEMPLATESLib.WellTypesManager();
            return Manta2Helpers.CreateNewTemplate(wellTypesManager);
        }

        /// <summary>
        /// Loads the protocol file and then clears its automatic options, so every protocol
        /// obtained this way has them off.
        /// </summary>
        static public MASSDATALib.AssayProtocol LoadAssayProtocol(string aprFilePath)
        {
            var assayProtocol = Manta2Helpers.LoadApr(aprFilePath);

            ModifyAprForNormeRex(assayProtocol);

            return assayProtocol;
        }

        /// <summary>
        /// Clears AutoLaunch, AutoExport, AutoPrint, ExportText and UseGLP, whatever the file
        /// holds. It also applies to protocols that callers pass in.
        /// </summary>
        static public void ModifyAprForNormeRex(MASSDATALib.AssayProtocol apr)
        {
            apr.AutoLaunch = false;
            apr.AutoExport = false;
            apr.AutoPrint = false;
            apr.ExportText = false;
            apr.UseGLP = false;
        }

        /// <summary>
        /// Goes through LoadAssayProtocol, so the flags are cleared before the template is taken
        /// from the protocol.
        /// </summary>
        static public TEMPLATESLib.Template LoadMLOFromAPRFile(string aprFilePath)
        {
            MASSDATALib.AssayProtocol apr = LoadAssayProtocol(aprFilePath);
            return (GetTemplateFromAssayProtocol(apr));
        }

        static public TEMPLATESLib.Template GetTemplateFromAssayProtocol(MASSDATALib.AssayProtocol assayProtocol)
        {
            return Manta2Helpers.GetTemplateFromAssayProtocol(assayProtocol);
        }

        /// <summary>
        /// Uses a fresh well types manager rather than an instance's shared one.
        /// </summary>
        static public TEMPLATESLib.Template LoadMLOFromFile(string strMloFilename)
        {
            TEMPLATESLib.WellTypesManager wellTypesManager = new TEMPLATESLib.WellTypesManager();
            return Manta2Helpers.LoadMLO(strMloFilename, wellTypesManager);
        }

        /// <summary>
        /// The protocol comes either from APRFilename or from a protocol assigned earlier through
        /// the AssayProtocol property. APRFilename must not be null, because its Length is read;
        /// the constructor sets it to empty.
        /// </summary>
        void SetupAssayProtocol()
        {
            if (aprFileName.Length > 0)
            {
                EventLogger.WriteVariableTrace("APRFilename", aprFileName);

                try
                {
                    EventLogger.WriteDebugInformation("About to call LoadAssayProtocol");
                    assayProtocol = LoadAssayProtocol(aprFileName);
                    EventLogger.WriteDebugInformation("Called LoadAssayProtocol" + aprFileName);
                }
                catch (Manta2FileLoadException)
                {
                    EventLogger.WriteDebugInformation("File load error: " + aprFileName);
                    throw;
                }
                catch (FileNotFoundException)
                {
                    EventLogger.WriteDebugInformation("File not found: " + aprFileName);
                    throw;
                }
                catch (Exception e)
                {
                    LogAndException("Error in LoadAssayProtocol: " + aprFileName + " " + e.InnerException);
                }
            }
            else
            {
                EventLogger.WriteDebugInformation("Using previously loaded AssayProtocol");
            }

            // The field is checked, not the property, so the property's default-protocol creation
            // does not apply here. With no file name and no assigned protocol, setup stops.
            if (assayProtocol == null)
            {
                EventLogger.WriteDebugInformation("AssayProtocol property not set");
                throw new MantaAutomateException("AssayProtocol property not set");
            }

            EventLogger.WriteVariableTrace("AssayProtocol.Name", assayProtocol.Name);

            // The image size is pushed before the template is read, so reports built later use the
            // current GraphicWidth and GraphicHeight.
            transformManager = (TRANSFORMSLib.TransformManager)assayProtocol.TransformManager;
            EventLogger.WriteDebugInformation("Setting ReportImage Properties: " + GraphicHeight + ", " + GraphicWidth);
            transformManager.ReportImageHeight = GraphicHeight;
            transformManager.ReportImageWidth = GraphicWidth;

            // The override MLO replaces the transform manager's template, so the template read
            // below is the override when one is given.
            if (!string.IsNullOrEmpty(OverrideMLOFilename))
            {
                EventLogger.WriteDebugInformation("Setting up with OverrideMLOFilename = " + OverrideMLOFilename);

                // LogAndException always throws, so the load below is never reached for a missing
                // file.
                if (!File.Exists(OverrideMLOFilename))
                {
                    LogAndException("Specified OverrideMLOFilename does not exist: " + OverrideMLOFilename);
                }

                var altTemplate = Manta2Helpers.LoadMLO(OverrideMLOFilename, wellTypesManager);

                EventLogger.WriteDebugInformation("Loaded: " + OverrideMLOFilename);
                transformManager.Template = altTemplate;
            }

            EventLogger.WriteDebugInformation("Setting up template");
            template = (TEMPLATESLib.Template)transformManager.Template;
            // ReadingsMade is reset on each setup before the default plate layouts are prepared.
            template.ReadingsMade = false;

            EventLogger.WriteDebugInformation("Setting up Manta Usage");
            mantaUsage = (MHLDLib.IReadConfigurationMantaUsage)assayProtocol.MantaUsage;

            EventLogger.WriteDebugInformation("Setting up default plate layouts");
            object ret;
            object plateNumber;
            object fabTemplate;
            // Prepares the template's default plate layouts from its sequence steps; only the
            // return value is logged.
            ret = template.SetupDefaultPlateLayoutsToRead(template.SequenceSteps, out plateNumber, out fabTemplate);
            EventLogger.WriteDebugInformation("SetupDefaultPlateLayoutsToRead = " + ret);

            analysisControlManager.Template = template;

            int wellTypesBits;
            // A non-zero return stops setup with a MantaAutomateException; the bit flags in
            // wellTypesBits are not examined here.
            int iRetVal = template.CheckWellTypes(out wellTypesBits);
            if (iRetVal != 0)
            {
                LogAndException("Hidden or undefined well types");
            }
        }

        /// <summary>
        /// Logs and always throws, so callers rely on it to skip their remaining steps.
        /// </summary>
        void LogAndException(string str)
        {
            EventLogger.WriteError("MantaAutomateException: " + str);
            // Calculate wraps its failures as "Error in assayResults.Calculate: …", which contains
            // ".Calculate". That message therefore also logs the five file names for diagnosis.
            if (str.Contains(".Calculate"))
            {
                string strInfo = string.Format("RawDataToImportFilename: {0}\r\nOverrideImportScriptFilename: {1}\r\nAPRFilename: {2}\r\nOverrideMLOFilename : {3}\r\nOutputFilename : {4}", RawDataToImportFilename, OverrideImportScriptFilename, APRFilename, OverrideMLOFilename, OutputFilename);
                EventLogger.WriteError(strInfo);
            }
            throw new MantaAutomateException(str);
        }

        /// <summary>
        /// Import steps in order: the protocol must be an importing one, its script is loaded, the
        /// raw file is optionally converted, the script checks the file, and readings are imported
        /// and used to initialise the results.
        /// </summary>
        void ImportDataDefault()
        {
            EventLogger.WriteDebugInformation("ImportDataDefault");

            // Protocols whose usage does not import cannot take a raw data file, so this throws.
            if (!mantaUsage.IsImported)
            {
                LogAndException("This APR does not import");
            }

            ImportScript importScript = new ImportScript();
            // The script text comes from the protocol's usage settings.
            importScript.LoadFromBSTR(mantaUsage.ImportScriptText);

            if (!File.Exists(RawDataToImportFilename))
            {
                LogAndException("Specified RawDataToImportFilename does not exist: " + RawDataToImportFilename);
            }

            string rawDataImportFilePathAfterSpecialTransforms;

            // The template field is refetched from the protocol before conversion, and that same
            // template is then used for the import. The converted file is built for plate 1.
            if (convertPartialPlate)
            {
                template = GetTemplateFromAssayProtocol(AssayProtocol);
                rawDataImportFilePathAfterSpecialTransforms = PartialPlateRawConversion.ConvertPartialPlateFile(RawDataToImportFilename, template, 1, importScript.ImportDescription);
            }
            else
            {
                rawDataImportFilePathAfterSpecialTransforms = RawDataToImportFilename;
            }

            // Whichever path was chosen above, converted or original, is what the script loads and
            // checks.
            importScript.LoadDataFileToImport(rawDataImportFilePathAfterSpecialTransforms);

            if (!importScript.CheckIsCompatible())
            {
                LogAndException("This file is not compatible with the import script");
            }

            MCREADINGSLib.Readings readings = new MCREADINGSLib.Readings();

            Debug.Assert(!string.IsNullOrEmpty(mantaUsage.Description));
            EventLogger.WriteDebugInformation("Starting ImportToReadings with: " + mantaUsage.Description);
            // Fills readings using the template and usage settings. A false result aborts with the
            // usage description and the original file name.
            bool retVal = importScript.ImportToReadings(0, template, mantaUsage, readings);
            EventLogger.WriteDebugInformation("Completed ImportToReadings, result = " + retVal);

            if (!retVal)
            {
                LogAndException(string.Format("The import script: {0} failed to import this data: {1}.", mantaUsage.Description, RawDataToImportFilename));
            }

            EventLogger.WriteDebugInformation("Init");
            // Goes through the AssayProtocol property, which returns the protocol loaded during
            // setup, since setup throws when none exists.
            assayResults.Init(AssayProtocol, readings);
        }

        /// <summary>
        /// Manta2 has a restriction that every available position in the plate matrix has a defined well type in the MLO. Use of transforms that return a warning (rather than FAIL) for mismatched plate counts manifests as endpoint data with empty wells which causes crashes in Manta2.
        ///
        /// A solution is to create a template that just has matching wells, and assign that to the plate data, but we prefer to avoid that for now.
        ///
        /// This check will throw a warning (but not crash) if the (number of plates in the MLO) * (number of matrices in the MLO) doesn't match the (number of plates in the PlatesData)
        /// </summary>
        void CheckMLO()
        {
            // Requires SetupAssayProtocol to have run (template and usage set) and NumPlates to be
            // positive.
            Debug.Assert(template != null);
            Debug.Assert(mantaUsage != null);
            Debug.Assert(NumPlates > 0);

            Manta2Helpers.CheckMLO(template, NumPlates);
        }

        /// <summary>
        /// Always creates a new plates data object, replacing any assigned through PlatesData.
        /// </summary>
        void LoadPlatesData()
        {
            Debug.Assert(PlatesDataFilename != null);
            Debug.Assert(PlatesDataFilename.Length > 0);

            platesData = new MATRIXDATALib.PlatesData();
            // The protocol's template is attached before loading, so the file is read against that
            // template.
            platesData.Template = template;

            var idpp = (IDazFilePersist)platesData;
            // A load failure is reported through LoadedOK rather than an exception, so it is
            // checked right after and turned into a MantaAutomateException.
            idpp.FileLoadWithVer(PlatesDataFilename, 9999);

            if (!idpp.LoadedOK)
            {
                LogAndException("Plates Data file failed to load: " + PlatesDataFilename);
            }
        }

        /// <summary>
        /// Runs protocol setup and the file load itself, with no calculation. Only one plate with
        /// one matrix is supported; any other shape throws NotImplementedException.
        /// </summary>
        public string LoadPlatesDataFileToString()
        {
            SetupAssayProtocol();
            LoadPlatesData();

            if (PlatesDataFilename == null)
            {
                throw new InvalidProgramException();
            }

            int numMatrices = platesData.GetNumMatrices();
            int numPlates = platesData.GetNumPlates();

            if (numMatrices == 1 && numPlates == 1)
            {
                StringBuilder retVal = new StringBuilder();

                // Readings for plate 1, matrix 1 are joined with single spaces, and the trailing
                // space is trimmed. For example, readings 1.5, 2 and 3.25 give "1.5 2 3.25".
                foreach (var ewd in Manta2ResultsAccess.GetEndpointWellDataFromPlatesData
                    (platesData, 1, 1))
                {
                    retVal.AppendFormat("{0} ", ewd.Reading.ToString());
                }

                return retVal.ToString().TrimEnd();
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Requires assayResults to have been initialised by setup. Table data and flags are
        /// applied before calculating so the calculation sees them; analysis controls are built
        /// afterwards because they use the latest calculated version.
        /// </summary>
        public void Calculate()
        {
            EventLogger.WriteDebugInformation("Adding Table Data");
            if (TransformTableData != null)
            {
                SetupTableData();
            }

            if (FlaggedPositions != null)
            {
                SetupFlaggedPositions();
            }

            EventLogger.WriteDebugInformation("Calculate");
            EventLogger.WriteDebugInformation(string.Format(
                "RawDataToImportFilename: {0}\r\nOverrideImportScriptFilename: {1}\r\n" +
                "APRFilename: {2}\r\nOverrideMLOFilename : {3}\r\nOutputFilename : {4}",
                RawDataToImportFilename, OverrideImportScriptFilename, 
                APRFilename, OverrideMLOFilename, OutputFilename));
            // Any calculation error becomes a MantaAutomateException whose message contains
            // ".Calculate", which makes LogAndException log the file names as well.
            try
            {
                assayResults.Calculate();
            }
            catch (Exception e)
            {
                LogAndException("Error in assayResults.Calculate: " + e.Message);
            }

            SetupAnalysisControls();
        }

        /// <summary>
        /// Each entry flags one well on plate 1, matrix 1 in the next uncalculated version, so the
        /// following Calculate includes the flags. For example, positions {3, 7} create two
        /// UserFlagged records, for wells 3 and 7. An empty array flags nothing, and duplicates are
        /// flagged once per occurrence.
        /// </summary>
        private void SetupFlaggedPositions()
        {
            var arVersion = assayResults.NextUncalculatedVersion as MASSDATALib.AssayResultVersion;

            foreach (var positionIndex in flaggedPositions)
            {
                var uf = new UserFlagged();
                uf.Plate = 1;
                uf.Matrix = 1;
                uf.Well = positionIndex;
                uf.MatrixType = 0;
                uf.UserStatus = MANTAENUMSLib.USERSTATUS.USERSTATUS_USERFLAGGED;

                arVersion.Flag(uf);
            }
        }

        /// <summary>
        /// Walks the configured transforms with the collection's 1-based Item. Only transforms that
        /// implement ITransformAnalysisControl get a control, generated against the latest
        /// calculated version.
        /// </summary>
        private void SetupAnalysisControls()
        {            
            AControlFactory analysisControlFactory = new AControlFactory();
            TransformCollection transforms = (TransformCollection)transformManager.Configured;

            for (int target = 1; target <= transforms.Count; target++)
            {
                TRANSFORMSLib.ITransform transform = (TRANSFORMSLib.ITransform)transforms.Item(target);
                if (transform is ITransformAnalysisControl)
                {
                    EventLogger.WriteDebugInformation("Building Analysis Control for transform " + target);

                    try
                    {
                        analysisControlFactory.Generate(transform, analysisControlManager, assayResults.LatestCalculatedVersion);
                    }
                    catch (AccessViolationException)
                    {
                        string message = "AccessViolationException in analysisControlFactory.Generate Check DEP is disabled in VISTA or use IIS 5 compat mode.";
                        Debug.Assert(false, message);
                        EventLogger.WriteDebugInformation(message);
                    }
                    
                    EventLogger.WriteDebugInformation("Analysis Control for transform built OK" + target);
                }
            }
        }

        /// <summary>
        /// Target 0 sends that entry's strings to the template's sample ids; targets 1 to Count
        /// fill that transform's table; any other target throws. For example, targets {0, 2} with
        /// data {{"A","B"},{"1","2","3"}} set two sample ids, then load three rows into transform
        /// 2.
        /// </summary>
        void SetupTableData()
        {
            int numTargets = TransformTableData.Length;
            if (numTargets > 0)
            {
                // The two arrays must match in length; this is asserted only in debug builds, and
                // a shorter targets array fails when it is indexed.
                Debug.Assert(TransformTableData.Length == TransformTableDataTargets.Length);

                TransformCollection transformCollection = transformManager.Configured as TransformCollection;
                Debug.Assert(transformCollection != null);

                for (int index = 0; index < numTargets; index++)
                {
                    int target = TransformTableDataTargets[index];
                    if (target == 0)
                    {
                        SetupSampleIds(TransformTableData[index]);
                    }
                    else
                    {
                        if (target < 1 || target > transformCollection.Count)
                        {
                            this.LogAndException("The TransNum target is outside the range of defined transforms.");
                        }

                        TRANSFORMSLib.ITransform transform = transformCollection.Item(target) as TRANSFORMSLib.ITransform;
                        Debug.Assert(transform != null);

                        EventLogger.WriteDebugInformation("Setting up transform data for: " + transform.Name);

                        string[] tableData = TransformTableData[index];
                        int rows = tableData.Length;
                        // Each transform's table is sized to the row count, filled row by row from
                        // index 0, then stored. The order matters because SetTableData writes into
                        // the table that InitTableData sized.
                        transform.InitTableData(rows);

                        for (int i = 0; i < rows; i++)
                        {
                            transform.SetTableData(i, tableData[i]);
                        }

                        transform.StoreTableData();
                    }
                }
            }
        }

        /// <summary>
        /// If there are no sample Ids defined in the template, the code adds some here.
        /// </summary>
        /// <param name="sampleIds"></param>

        public void SetupSampleIds(string[] sampleIds)
        {
            if (sampleIds != null)
            {
                int numIds = sampleIds.Length;
                int s = template.NumSampleIDs;
                if (template.NumSampleIDs == 0)
                {
                    template.DefaultSampleIDs();
                    s = template.NumSampleIDs;
                }

                if (numIds > s)
                {
                    // don't add extra
                    numIds = s;
                }

                for (int j = 0; j < numIds; j++)
                {
                    // The template's sample id indexer is 1-based, hence j + 1.
                    template[j + 1] = sampleIds[j];
                }
            }
        }

        /// <summary>
        /// Converts whatever state assayResults holds, so it should follow a calculation.
        /// </summary>
        public void BuildAssayResultsXml(string outputFilePath)
        {
            ARSToResultsXML arsToResultsXml = new ARSToResultsXML();
            arsToResultsXml.ConvertARSToResultsXML(assayResults, outputFilePath, false);
        }

        /// <summary>
        /// Runs setup and calculation itself, then builds the report. lAssayID and strUserGuid are
        /// only logged and asserted; server, userName and isPremium go to
        /// SetupReportOptionsFromProfile. It returns true only when the chosen format's builder
        /// succeeds.
        /// </summary>
        public bool BuildReport(
            HttpServerUtility server, long lAssayID, string strUserGuid, string userName, bool isPremium
            )
        {
            EventLogger.WriteDebugInformation("Starting BuildReport with assayID: " + lAssayID + " for user " +
                                              strUserGuid);
            SetupProtocolResultsAndCalculate();

            Debug.Assert(!string.IsNullOrEmpty(strUserGuid));
            Debug.Assert(!string.IsNullOrEmpty(OutputFilename));

            EventLogger.WriteDebugInformation("Creating ReportBuilder");
            ReportBuilder reportBuilder = new ReportBuilder();
            // Preview mode is always on. The option flags below can only switch settings on; false
            // leaves the builder's defaults.
            reportBuilder.PreviewMode = true;

            if (reportExcludeTable)
            {
                reportBuilder.PreviewModeExcludeTable = true;
            }
            if (reportIncludeMatrix)
            {
                reportBuilder.IncludeMatrixInPreviewMode = true;
            }
            if (reportExcludeStandardsFromTable)
            {
                reportBuilder.ExcludeStandardsFromReportTable = true;
            }
            if (reportOnlyUnknownsInTable)
            {
                reportBuilder.OnlyUnknownsInReportTable = true;
            }
            if (!string.IsNullOrEmpty(reportCustomGroupTitle))
            {
                reportBuilder.CustomGroupTitleReportTable = reportCustomGroupTitle;
            }
            if (!string.IsNullOrEmpty(reportFooter))
            {
                reportBuilder.ReportFooter = reportFooter;
            }


            // The help link text, URL and additional HTML are copied even when null.
            reportBuilder.ReportHelpLinkText = reportHelpLinkText;
            reportBuilder.ReportHelpLinkUrl = reportHelpLinkUrl;
            reportBuilder.ReportAdditionalHtml = reportAdditionalHtml;

            EventLogger.WriteDebugInformation("Ensuring Directory Exists");
            // The output directory is created before any format runs; PrepareOutputFileAndFolder
            // and the MHT builder assert that it exists.
            DirectoryHelpers.EnsureDirectoryExists(Path.GetDirectoryName(OutputFilename));

            EventLogger.WriteDebugInformation("SetupReportOptionsFromProfile");
            // The options are used only by the XPS and PDF branches.
            Manta2ReportConversionOptions reportOptions = SetupReportOptionsFromProfile(server, userName, isPremium);

            bool success = false;
            // Txt, Xls, Xlsx and Doc match no case, so success stays false and BuildReport returns
            // false.
            switch (ReportFormat)
            {
                case ReportFormat.Htm:
                    EventLogger.WriteDebugInformation("BuildReportAsHtml");
                    success = BuildReportAsHtml(reportBuilder);
                    break;
                case ReportFormat.Mht:
                    EventLogger.WriteDebugInformation("BuildReportAsMht");
                    success = BuildReportAsMht(reportBuilder);
                    break;
                case ReportFormat.Xps:
                    EventLogger.WriteDebugInformation("BuildReportAsXps");
                    success = BuildReportAsXps(reportOptions, reportBuilder);
                    break;
                case ReportFormat.Pdf:
                    EventLogger.WriteDebugInformation("BuildReportAsPdf");
                    success = BuildReportAsPdf(reportOptions, reportBuilder);
                    break;
            }

            if (!success) return false;
            return true;
        }

        /// <summary>
        /// A subclass override can build options from the user's profile; this version returns
        /// default options.
        /// </summary>
        protected virtual Manta2ReportConversionOptions SetupReportOptionsFromProfile(HttpServerUtility server, string userName, bool isUserPremium)
        {
            return new Manta2ReportConversionOptions();
        }

        /// <summary>
        /// The output name is expected to contain ".xps"; this is asserted in debug builds only.
        /// </summary>
        private bool BuildReportAsXps(Manta2ReportConversionOptions reportOptions, ReportBuilder reportBuilder)
        {
            Debug.Assert(!string.IsNullOrEmpty(OutputFilename));
            Debug.Assert(OutputFilename.Contains(".xps"));
            return Manta2Helpers.BuildReportToXps(reportOptions, reportBuilder, assayResults, OutputFilename);
        }

        private bool BuildReportAsPdf(Manta2ReportConversionOptions reportOptions, ReportBuilder reportBuilder)
        {
            EventLogger.WriteDebugInformation("BuildReportToPdf -");
            Debug.Assert(!string.IsNullOrEmpty(OutputFilename));

            // Release builds drop the assertion, so an empty name is also checked explicitly here.
            if (string.IsNullOrEmpty(OutputFilename))
            {
                EventLogger.WriteDebugInformation("OutputFilename is IsNullOrEmpty");
                throw new ApplicationException("OutputFilename is IsNullOrEmpty");
            }

            EventLogger.WriteDebugInformation("OutputFilename: =  " + OutputFilename);
            Debug.Assert(OutputFilename.Contains(".pdf"));

            EventLogger.WriteDebugInformation("About to call Manta2Helpers.BuildReportToPdf");
            try
            {
                throw new NotImplementedException();
            }
            catch (Exception e)
            {
                EventLogger.WriteException(e, true);
                return false;
            }
        }

        /// <summary>
        /// Creates the "_links" folder next to the output and asks for relative links, so the HTML
        /// refers to its linked files relative to the page.
        /// </summary>
        public bool BuildReportAsHtml(ReportBuilder reportBuilder)
        {
            string outputFolder = PrepareOutputFileAndFolder();
            reportBuilder.HTMLLinksAsRelative = true;


            string outputFilename = OutputFilename;
            // The file and folder are passed by ref, so Build may rewrite them. The copy lets the
            // result be compared with the OutputFilename property. A return code of 1 counts as
            // success only when the name is unchanged.
            int success = reportBuilder.Build(assayResults, 2, true, ref outputFilename, ref outputFolder, 0);
            if (outputFilename != OutputFilename && success == 1)
            {
                //Code = 1, NameOut is a different file from NameIn, Report Build could not produce HTML
                // because the report is too big.
                EventLogger.WriteDebugInformation("Report Build could not produce HTML (too much content).");
                return false;
            }

            EventLogger.WriteDebugInformation("Building Success = " + success);

            if (success != 1)
            {
                EventLogger.WriteDebugInformation("Report Build fail. Return code = " + success +
                                                  " OutputFilename = " + OutputFilename);
                return false;
            }

            return true;
        }

        /// <returns>Output folder as .NET string</returns>

        string PrepareOutputFileAndFolder()
        {
            Debug.Assert(!string.IsNullOrEmpty(OutputFilename));
            Debug.Assert(OutputFilename.ToLower().Contains(".htm"));

            string outputDirectory = Path.GetDirectoryName(OutputFilename);
            Debug.Assert(Directory.Exists(outputDirectory), "The target directory for the report does not exist: " + OutputFilename);

            string outputFileBaseName = Path.GetFileNameWithoutExtension(OutputFilename);

            string outputFolder = Path.Combine(outputDirectory, outputFileBaseName);
            // The trailing backslash is part of the returned folder path.
            outputFolder += "_links\\";
            DirectoryHelpers.EnsureDirectoryExists(outputFolder);

            return outputFolder;
        }

        /// <summary>
        /// Uses the same result-code rules as the HTML builder: code 1 with a changed file name
        /// means the content was too large, and any code other than 1 is a failure.
        /// </summary>
        public bool BuildReportAsMht(ReportBuilder reportBuilder)
        {
            Debug.Assert(!string.IsNullOrEmpty(OutputFilename));
            Debug.Assert(OutputFilename.Contains(".mht"));
            Debug.Assert(Directory.Exists(Path.GetDirectoryName(OutputFilename)), "The target directory for the report does not exist: " + OutputFilename);

            // MHT output is a single file, so no links folder is needed
            string linksFolder = "";
            string reportFilename = OutputFilename;
            // The file name is passed by ref through a copy, so a name changed by Build can be
            // compared with OutputFilename.
            int buildResult = reportBuilder.Build(assayResults, 0, false, ref reportFilename, ref linksFolder, 0);

            if (reportFilename != OutputFilename && buildResult == 1)
            {
                EventLogger.WriteDebugInformation("Report Build could not produce MHT (too much content).");
                return false;
            }

            EventLogger.WriteDebugInformation("Building Success = " + buildResult);

            if (buildResult != 1)
            {
                EventLogger.WriteDebugInformation("Report Build fail. Return code = " + buildResult +
                                                  " OutputFilename = " + OutputFilename);
                return false;
            }

            return true;
        }

        public MASSDATALib.AssayResults AssayResults
        {
            get { return assayResults; }
        }

        /// <summary>
        /// If this isn't set, MantaAutomate will create it from scratch.
        /// </summary>

        public AssayProtocol AssayProtocol
        {
            // With no protocol set, a new protocol is created on every read and never stored, so
            // two reads return different objects.
            get
            {
                if (assayProtocol == null)
                {
                    return Manta2Helpers.CreateNewAssayProtocol(wellTypesManager);
                }

                return assayProtocol;
            }
            // SetupAssayProtocol uses the assigned protocol only when APRFilename is empty.
            set { assayProtocol = value; }
        }

        /// <summary>
        /// This is used if not using a log from an assay run or importing from a raw data file.
        /// </summary>

        public string PlatesDataFilename
        {
            get { return platesDataFilename; }
            set { platesDataFilename = value; }
        }

        /// <summary>
        /// PlatesData can be an alternative to ImportReadingsFromRawDataFilename or APRFilename as a source of data for AssayResults. 
        /// </summary>

        public MATRIXDATALib.PlatesData PlatesData
        {
            get { return platesData; }
            // Assigning plates data also switches on UsePlatesData and sets NumPlates from the
            // object, so a null value cannot be assigned.
            set
            {
                platesData = value;
                UsePlatesData = true;
                NumPlates = value.GetNumPlates();
            }
        }

        void CheckPlatesData(MATRIXDATALib.PlatesData value)
        {
            try
            {
                TEMPLATESLib.Template template = value.Template as TEMPLATESLib.Template;
                ExceptionHelpers.AssertAndThrow(template != null, "The Template property is not setup in PlatesData.");
                ExceptionHelpers.AssertAndThrow(template.WellTypesManager as TEMPLATESLib.WellTypesManager != null,
                    "The WellTypesManager property was not setup in PlatesData.");
            }
            catch (Exception)
            {
                Debug.Assert(false, "The WellTypesManager property was not setup in PlatesData");
                LogAndException("The WellTypesManager was not setup in PlatesData.");
            }
        }

        public string RawDataToImportFilename
        {
            get { return rawDataToImportFilename; }
            set { rawDataToImportFilename = value; }
        }

        public string OverrideImportScriptFilename
        {
            get { return overrideImportScriptFilename; }
            set { overrideImportScriptFilename = value; }
        }

        /// <summary>
        /// If using APRFilename, the rest of the system will look at pProtocol.MantaUsage and try to use the import script found in the APR for import. If the APR doesnt use an import script, MantaAutomate should throw an error.
        /// </summary>

        public string APRFilename
        {
            get { return aprFileName; }
            set { aprFileName = value; }
        }

        public string OverrideMLOFilename
        {
            get { return overrideMLOFilename; }
            set { overrideMLOFilename = value; }
        }

        public string OutputFilename
        {
            get { return outputFilename; }
            set { outputFilename = value; }
        }

        public string ReportHelpLinkText
        {
            get { return reportHelpLinkText; }
            set { reportHelpLinkText = value; }
        }

        public string ReportHelpLinkUrl
        {
            get { return reportHelpLinkUrl; }
            set { reportHelpLinkUrl = value; }
        }

        public string ReportAdditionalHtml
        {
            get { return reportAdditionalHtml; }
            set { reportAdditionalHtml = value; }
        }

        /// <summary>
        /// Must be set by hand on the PlatesDataFilename path, because only the PlatesData setter
        /// fills it automatically.
        /// </summary>
        public int NumPlates
        {
            get { return numPlates; }
            set { numPlates = value; }
        }

        /// <summary>
        /// Decides between the plates-data path and the raw-import path in
        /// SetupProtocolResultsAndCalculate.
        /// </summary>
        public bool UsePlatesData
        {
            get { return usePlatesData; }
            set { usePlatesData = value; }
        }

        public bool ReportExcludeTable
        {
            get { return reportExcludeTable; }
            set { reportExcludeTable = value; }
        }

        /// <summary>
        /// Copied to the transform manager's report image width during setup; changes made after
        /// setup have no effect until setup runs again.
        /// </summary>
        public int GraphicWidth
        {
            get { return graphicWidth; }
            set { graphicWidth = value; }
        }

        /// <summary>
        /// Copied to the transform manager's report image height during setup, as with
        /// GraphicWidth.
        /// </summary>
        public int GraphicHeight
        {
            get { return graphicHeight; }
            set { graphicHeight = value; }
        }

        public bool ReportIncludeMatrix
        {
            get { return reportIncludeMatrix; }
            set { reportIncludeMatrix = value; }
        }

        public bool ReportExcludeStandardsFromTable
        {
            get { return reportExcludeStandardsFromTable; }
            set { reportExcludeStandardsFromTable = value; }
        }

        public bool ReportOnlyUnknownsInTable
        {
            get { return reportOnlyUnknownsInTable; }
            set { reportOnlyUnknownsInTable = value; }
        }

        public string ReportCustomGroupTitle
        {
            get { return reportCustomGroupTitle; }
            set { reportCustomGroupTitle = value; }
        }

        public string ReportFooter
        {
            get { return reportFooter; }
            set { reportFooter = value; }
        }

        /// <summary>
        /// This provides a mechanism for block import of data into transforms. Each member of the outer array corresponds to a member of TransformTableDataTargets. Each member of TransformTableDataTargets contains a transform num (e.g. the third transform configured would have TransformTableDataTargets[2] = 3, or the first transform configured would have TransformTableDataTargets[0] = 1) or 0 (which would mean the sample ids defined in the template). 
        /// </summary>

        public string[][] TransformTableData
        {
            get { return transformTableData; }
            set { transformTableData = value; }
        }

        public int[] TransformTableDataTargets
        {
            get { return transformTableDataTargets; }
            set { transformTableDataTargets = value; }
        }

        /// <summary>
        /// BuildReport writes only Htm, Mht, Xps and Pdf; every other value makes it return false.
        /// </summary>
        public ReportFormat ReportFormat
        {
            get { return reportFormat; }
            set { reportFormat = value; }
        }

        /// <summary>
        /// Returns the extension without a leading dot; for example, Xlsx gives "xlsx". A value
        /// outside the listed cases throws ArgumentException.
        /// </summary>
        public static string GetReportExtension(ReportFormat reportFormat)
        {
            switch (reportFormat)
            {
                case ReportFormat.Mht:
                    return "mht";
                case ReportFormat.Pdf:
                    return "pdf";
                case ReportFormat.Xps:
                    return "xps";
                case ReportFormat.Txt:
                    return "txt";
                case ReportFormat.Xls:
                    return "xls";
                case ReportFormat.Xlsx:
                    return "xlsx";
                case ReportFormat.Doc:
                    return "doc";
                case ReportFormat.Htm:
                    return "htm";
                default:
                    throw new ArgumentException("Invalid ReportFormat");
            }
        }

        /// <summary>
        /// Matching ignores case, and both "html" and "htm" map to Htm. A leading dot is not
        /// accepted, so ".pdf" throws ArgumentException. GetReportExtension(Htm) returns "htm",
        /// which maps back to Htm.
        /// </summary>
        public static ReportFormat GetReportFormatFromExtension(string extension)
        {
            Debug.Assert(!string.IsNullOrEmpty(extension));

            switch (extension.ToLower())
            {
                case "mht":
                    return ReportFormat.Mht;
                case "pdf":
                    return ReportFormat.Pdf;
                case "xps":
                    return ReportFormat.Xps;
                case "txt":
                    return ReportFormat.Txt;
                case "xls":
                    return ReportFormat.Xls;
                case "xlsx":
                    return ReportFormat.Xlsx;
                case "doc":
                    return ReportFormat.Doc;
                case "html":
                case "htm":
                    return ReportFormat.Htm;
                default:
                    throw new ArgumentException("Invalid Extension");
            }
        }

        /// <summary>
        /// With ConvertPartialPlate == false, MantaAutomate implicitly assumes that RawDataToImportFilename data relates to the well positions of the MLO in MLO row and column order. Setting ConvertPartialPlate converts the raw data file to the template's layout before import.
        /// </summary>

        public bool ConvertPartialPlate
        {
            // Read only by ImportDataDefault, so it affects only the raw-import path.
            get { return convertPartialPlate; }
            set { convertPartialPlate = value; }
        }

        /// <summary>
        /// Read by Calculate; null skips flagging.
        /// </summary>
        public int[] FlaggedPositions
        {
            get { return flaggedPositions; }
            set { flaggedPositions = value; }
        }



        /// <summary>
        /// Plate and matrix are 1-based and are checked before any lookup. Values come from the
        /// latest calculated version, using that matrix's well positions and the template's well
        /// count, so a calculation must have run first.
        /// </summary>
        public double[] GetResultsEndpointDataForMatrix(int plate, int matrix)
        {
            if (plate <= 0)
            {
                throw new ArgumentException("plate should be >= 1");
            }
            if (matrix <= 0)
            {
                throw new ArgumentException("matrix should be >= 1");
            }

            var assayResultVersion = this.assayResults.LatestCalculatedVersion as MASSDATALib.AssayResultVersion;

            int wellPositionsPerMatrix;
            var platesData = Manta2Helpers.GetPlatesDataForMatrix
                (assayResultVersion, matrix, out wellPositionsPerMatrix);

            TEMPLATESLib.Template template = Manta2Helpers.GetTemplateFromAssayProtocol(assayResultVersion.AssayProtocol as MASSDATALib.AssayProtocol);
            int numWells = template.NumWells;


            return platesData.GetEndpointValues(plate, wellPositionsPerMatrix, numWells);
        }

        /// <summary>
        /// Used to execute expressions to generate result values to add to AssayResult
        /// </summary>
        /// <returns></returns>

        public MPARSELib.Parser PrepareParser()
        {
            MPARSELib.Parser parser = new Parser();

            if (transformManager == null)
            {
                throw new InvalidProgramException();
            }

            if (assayResults == null)
            {
                throw new InvalidProgramException();
            }

            MASSDATALib.AssayResultVersion currentVersion = assayResults.LatestCalculatedVersion as MASSDATALib.AssayResultVersion;
            parser.RawData = currentVersion.RawData;
            parser.CalcData = currentVersion.CalculatedData;
            parser.Template = transformManager.Template;
            parser.Transforms = transformManager.Configured;
            // NumAvailableTransforms matches the configured collection's size, which is the range
            // that table data targets also use.
            parser.NumAvailableTransforms = (transformManager.Configured as TransformCollection).Count;

            parser.DefaultMatrix = 1;
            parser.DefaultPlate = 1;
            parser.PlateNum = 1;
            parser.WellAssociated = false;

            return parser;
        }

        /// <summary>
        /// Builds report XML to an output filepath
        /// </summary>
        public void BuildReportXml(string reportXmlFilePath)
        {
            // Any existing file is removed first, so the conversion writes a fresh report XML.
            FileHelpers.ZapFile(reportXmlFilePath);
            AssayResultsToReportXml.Convert(assayResults, reportXmlFilePath);
        }

        public void BuildHtmlFromReportXml()
        {
            // Called for its side effects: the ".htm" assertion on OutputFilename and the creation
            // of the links folder beside it.
            string outputFolder = PrepareOutputFileAndFolder();

            // report.xml is the name expected by the XmlToExcel converter

            string reportXmlFilePath = Path.ChangeExtension(OutputFilename, "report.xml");
            // ChangeExtension keeps the base name; for example, rep.htm becomes rep.report.xml.
            // The XML is then converted to HTML at OutputFilename.
            BuildReportXml(reportXmlFilePath);
            XmlToExcelManager.Convert(reportXmlFilePath, OutputFilename, FileSaveFormat.Html);
        }
    }
}
