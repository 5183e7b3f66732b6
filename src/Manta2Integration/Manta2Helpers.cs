using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using HtmlConversion;
using QuavaRia;
using NormeRex.WebDesktopCommon.Layout;
using DLogs;
using System.Xml;
using System.Drawing;
using System.Windows.Documents;
using System.Windows.Markup;
using MASSDATALib;
using NormeRex.WebDesktopCommon;
using TEMPLATESLib;
using MADMINLib;

namespace Manta2Integration
{
    [ComVisible(true)]
    [Guid("4A02B86F-1C4F-4f06-8D7B-8083941EFBA5")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public static class Manta2Helpers
    {
        public static void Load(string strFilename, object obj)
        {
            // A missing file raises FileNotFoundException instead of Manta2FileLoadException, so
            // callers can tell the two cases apart.
            if (File.Exists(strFilename))
            {
                // The cast throws InvalidCastException if obj does not implement IDazFilePersist.
                // That happens outside the try block, so it is not wrapped in
                // Manta2FileLoadException.
                MCOMMONLib.IDazFilePersist df = (MCOMMONLib.IDazFilePersist)obj;
                try
                {
                    df.FileLoad(strFilename);
                }
                catch (Exception)
                {
                    // The COM exception is replaced and its detail is dropped. Only the file name
                    // travels with the new exception.
                    throw new Manta2FileLoadException("Manta2 FileLoad error: " + strFilename);
                }
                // FileLoad can return without throwing and still leave the object unloaded, so
                // LoadedOK is checked separately.
                if (df.LoadedOK == false)
                    throw new Manta2FileLoadException("Manta2 LoadedOK is false: " + strFilename);
            }
            else
                throw new FileNotFoundException(strFilename);
        }

        /// <summary>
        /// Removes previous versions and the audit trail from an ARS.  This method
        /// will load the ARS, remove the audit trail, remove the previous versions
        /// then save the ars to the target filename.
        /// </summary>
        /// <param name="strSourceFilename">The source ARS filename.</param>
        /// <param name="strTargetFilename">The target ARS filename</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool PurgeVersionsAndAuditTrailRip(string strSourceFilename, string strTargetFilename)
        {
            Debug.Assert(!String.IsNullOrEmpty(strSourceFilename));
            Debug.Assert(!String.IsNullOrEmpty(strTargetFilename));
            try
            {
                AssayResults ars = Manta2Helpers.LoadARS(strSourceFilename);
                AuditList al = new AuditList();

                ars.AuditTrail = al;

                AssayResultVersionCollection arvc = ars.Versions as AssayResultVersionCollection;

                // Keeps the first and last versions and drops everything between them. Each pass
                // removes index 1, so the remaining versions shift down after every removal. With
                // 5 versions the loop runs 3 times and leaves 2. With 2 or fewer versions the
                // bound i - 2 is 0 or less, so nothing is removed.
                for (int i = arvc.Count, j = 0; j < i - 2; j++)
                {
                    // Removing at index 1 each time depends on the collection being 1-based and on
                    // later items moving down to fill the gap after each removal.
                    arvc.Remove(1);
                }

                Manta2Helpers.Save(strTargetFilename, ars);
                return true;
            }
            catch (Exception)
            {
                // Every failure is reported as false, including load, cast and save errors. The
                // exception detail is lost, and the target file may already have been deleted by
                // Save.
                return false;
            }
        }

        public static void Save(string strFilename, object obj)
        {
            // The target is deleted before saving. If FileSave then fails, neither the old file
            // nor a new one remains at that path.
            FileHelpers.ZapFile(strFilename);
            MCOMMONLib.IDazFilePersist df = (MCOMMONLib.IDazFilePersist)obj;
            try
            {
                df.FileSave(strFilename);
            }
            catch (Exception)
            {
                // Save failures are raised as Manta2FileLoadException as well, so callers that
                // catch that type also catch save errors.
                throw new Manta2FileLoadException("Manta2 FileSave error: " + strFilename);
            }
        }

        public static AssayProtocol LoadAprWithSpecifiedWtm(string strFilename, WellTypesManager wellTypesManager)
        {
            AssayProtocol ap = new AssayProtocol(); //AssayProtocol is defined in MassData.
            // The WellTypesManager is assigned before Load so that the protocol is read against
            // the well types the caller supplied.
            ap.WellTypesManager = wellTypesManager;
            Manta2Helpers.Load(strFilename, ap);
            return ap;
        }

        public static AssayProtocol LoadApr(string strFilename)
        {
            AssayProtocol ap = new AssayProtocol(); //AssayProtocol is defined in MassData.
            // Each call gets its own fresh WellTypesManager, so protocols loaded this way do not
            // share well types.
            ap.WellTypesManager = new WellTypesManager(); //WellTypesManager is defined in Templates.
            Manta2Helpers.Load(strFilename, ap);
            return ap;
        }

        public static Template LoadMLO(string strFilename, WellTypesManager wellTypesManager)
        {
            Template template = new Template();//Template is defined in Templates.
            // Set before Load so the layout is read against the caller's well types.
            template.WellTypesManager = wellTypesManager;
            Manta2Helpers.Load(strFilename, template);
            return template;
        }

        public static AssayResults LoadARS(string strFilename)
        {
            AssayResults ars = new AssayResults(); //AssayResults is defined in MassData.
            Manta2Helpers.Load(strFilename, ars);
            return ars;

        }

        public static int StartMeasurements(AssayProtocol assayProtocol, int iParentHWND, object readingsRunEventsSink, out MHLDLib.IReadConfigurationMantaUsage mantaUsage, out System.Runtime.InteropServices.ComTypes.IConnectionPoint icp, out MCREADINGSLib.Readings readings)
        {
            EventLogger.WriteDebugInformation("Manta2Helpers.StartMeasurements");

            MHLDLib.IReadingsRun readingsRun = GetReadingsRun(assayProtocol);

            int intConnectTkn;

            //Read instructions from http://www.codeproject.com/KB/COM/comeventsinnetpart1.aspx
            System.Runtime.InteropServices.ComTypes.IConnectionPointContainer icpContainer = readingsRun as System.Runtime.InteropServices.ComTypes.IConnectionPointContainer;
            // The interface GUID selects which connection point receives the run's events.
            Guid guidSource = typeof(MHLDLib._IReadingsRunEvents).GUID;
            // Find the connection point
            icpContainer.FindConnectionPoint(ref guidSource, out icp);
            // Pass the event sink to receive event interface callbacks
            icp.Advise(readingsRunEventsSink, out intConnectTkn);

            // The usage is computed from the protocol's read configuration. The as-cast returns
            // null if the result is not an IReadConfigurationMantaUsage, and the next line would
            // then throw.
            mantaUsage = readingsRun.Create(assayProtocol.ReadConfiguration) as MHLDLib.IReadConfigurationMantaUsage;
            if (mantaUsage.AnyReadings)
            {
                //// ---------------------------------------------
                ////      Replace the plate if the existing template was incomplete.
                ////
                //// This is important.  Sometimes, when a new Template is created in MRunRes, there are never any wells used specified.
                //// In this case, there is no "complete" template in the new template.  Since Manta assumes some configuration (maybe within
                //// MRunRes itself) it can start a read without there ever being a complete template.  This causes an exception to be thrown
                //// at the end of the read.
                //// Therefore, we replace the template as follows:
                readingsRun.Template = GetTemplateFromAssayProtocol(assayProtocol);
                ////
                //// ---------------------------------------------
            }

            // Readings are fetched before Start so the caller holds the collection that this run
            // fills.
            readings = readingsRun.CurrentReadings as MCREADINGSLib.Readings;

            // Start comes last so the template replacement and the event hookup are already in
            // place when the run begins.
            readingsRun.Start();

            // The caller must pass this token to icp.Unadvise when the run finishes to detach the
            // sink.
            return intConnectTkn;
        }

        public static MHLDLib.IReadingsRun GetReadingsRun(AssayProtocol assayProtocol)
        {
            // Only the Debug.Assert checks for null here; in release builds a null carries on to
            // the next member access and fails there.
            MHLDLib.IMantaHLD mantaHLD = assayProtocol.MantaHLD as MHLDLib.IMantaHLD;
            Debug.Assert(mantaHLD != null);
            MHLDLib.IReadingsRun readingsRun = mantaHLD.ReadingsRun;
            Debug.Assert(readingsRun != null);
            return readingsRun;
        }

        public static void StopMeasurements(AssayProtocol assayProtocol)
        {
            MHLDLib.IReadingsRun readingsRun = GetReadingsRun(assayProtocol);
            readingsRun.Stop();
        }

        public static Template GetTemplateFromAssayProtocol(AssayProtocol assayProtocol)
        {
            return GetTransformManagerFromAssayProtocol(assayProtocol).Template as Template;
        }

        public static TRANSFORMSLib.TransformManager GetTransformManagerFromAssayProtocol(AssayProtocol assayProtocol)
        {
            return (TRANSFORMSLib.TransformManager)assayProtocol.TransformManager;
        }

        /// <summary>
        /// Gets the one IConfiguredTransform used for Start, Normal and Reset for each ITransform
        /// </summary>
        public static TRANSFORMSLib.TransformCollection GetConfiguredTransformsFromAssayProtocol(AssayProtocol assayProtocol)
        {
            // The indexing of this collection is 1-based, as SetupHiddenTransformControls relies
            // on with Item(i + 1).
            return (TRANSFORMSLib.TransformCollection)GetTransformManagerFromAssayProtocol(assayProtocol).Configured;
        }

        public static AssayProtocol GetLatestAssayProtocol(AssayResults assayResults)
        {
            AssayResultVersion arv;
            // Throws NullReferenceException if the results have no calculated version.
            arv = assayResults.LatestCalculatedVersion as AssayResultVersion;

            return arv.AssayProtocol as AssayProtocol;
        }

        public static MHLDLib.IReadConfigurationMantaUsage GetMantaUsage(AssayResults assayResults)
        {
            return GetLatestAssayProtocol(assayResults).MantaUsage as MHLDLib.IReadConfigurationMantaUsage;
        }

        public static MHLDLib.IReadConfigurationMantaUsage GetMantaUsage(AssayProtocol assayProtocol)
        {
            return assayProtocol.MantaUsage as MHLDLib.IReadConfigurationMantaUsage;
        }

        /// <summary>
        /// Creates an MLO from an ARS.  Loads the file from assayResultsFilePath and then saves the template as an mlo extension.
        /// </summary>
        /// <param name="assayResultsFilePath">ARS used to generate the mlo</param>
        /// <returns>file path of mlo results</returns>
        public static string CreateMloFromArs(string assayResultsFilePath)
        {
            Debug.Assert(!String.IsNullOrEmpty(assayResultsFilePath));
            Debug.Assert(File.Exists(assayResultsFilePath));
            AssayResults ars = Manta2Helpers.LoadARS(assayResultsFilePath);
            Template template = Manta2Helpers.GetTemplateFromAssayProtocol(GetLatestAssayProtocol(ars));

            // The .mlo file is written beside the ARS with the same base name, and Save replaces
            // any existing file there. For example, C:\r\a.ars becomes C:\r\a.mlo.
            string sTargetMloFilepath = Path.ChangeExtension(assayResultsFilePath, "mlo");
            Manta2Helpers.Save(sTargetMloFilepath, template);
            return sTargetMloFilepath;
        }

        public static AssayProtocol CreateNewAssayProtocol(WellTypesManager wellTypesManager)
        {
            AssayProtocol assayProtocol = new AssayProtocol();
            assayProtocol.WellTypesManager = wellTypesManager;
            return assayProtocol;
        }

        public static Template CreateNewTemplate(WellTypesManager wellTypesManager)
        {
            Template template = new Template();
            template.WellTypesManager = wellTypesManager;
            return template;
        }

        public static bool IsWellUsedFromPlateLayouts(Template template, int iPlateLayout, int iWell)
        {
            return IsWellUsed(template.PlateLayouts, iPlateLayout, iWell);
        }

        public static bool IsWellUsedFromPlateLayoutsToRead(Template template, int iPlateLayout, int iWell)
        {
            return IsWellUsed(template.PlateLayoutsToRead as IPlateLayouts, iPlateLayout, iWell);
        }


        public static bool IsWellUsed(IPlateLayouts plateLayouts, int iPlateLayout, int iWell)
        {
            Template template = plateLayouts.Template as Template;
            Debug.Assert(template != null);

            // Wells are numbered from 1 to NumWells inclusive. For a 96-well template, valid
            // values are 1 to 96.
            if (iWell <= 0 || iWell > template.NumWells)
            {
                Debug.Assert(false, "Well position: " + iWell.ToString() + " is out of the range of this template: 1-" + template.NumWells.ToString());
                throw new ArgumentException("Well position: " + iWell.ToString() + " is out of the range of this template: 1-" + template.NumWells.ToString());
            }

            // Plate layouts are also numbered from 1, matching Item's indexing.
            if (iPlateLayout <= 0 || iPlateLayout > plateLayouts.Count)
            {
                Debug.Assert(false, "Plate Layout : " + iPlateLayout.ToString() + " is out of the range of the plate layouts collection 1-" + plateLayouts.Count);
                throw new ArgumentException("Plate Layout : " + iPlateLayout.ToString() + " is out of the range of the plate layouts collection 1-" + plateLayouts.Count);
            }

            PlateLayout pl = plateLayouts.Item(iPlateLayout) as PlateLayout;
            return pl.get_DetailWellIsUsed(iWell);
        }

        public static int GetNumUsedWellsPlateLayoutToRead(Template template, int iPlateNum)
        {
            return GetPlateLayoutToRead(template, iPlateNum).DetailUsedWells;
        }

        /// <summary>
        /// Returns a PlateLayout from the PlateLayoutsToRead.  The iPlateNum parameter should be 
        /// a 1-based value, where 1 refers to the first entry in the plate layouts to read.
        /// </summary>
        public static TEMPLATESLib.PlateLayout GetPlateLayoutToRead(Template template, int iPlateNum)
        {
            Debug.Assert(iPlateNum > 0);
            IPlateLayouts plateLayouts = template.PlateLayoutsToRead as IPlateLayouts;
            // The range is checked in release builds too. The Debug.Assert above only fires in
            // debug builds.
            if (iPlateNum <= 0 || iPlateNum > plateLayouts.Count)
            {
                string s = String.Format("Plate Num {0} is out of the range of the plate layouts collection 1-{1}", iPlateNum.ToString(), plateLayouts.Count.ToString());
                Debug.Assert(false, s);
                throw new ArgumentException(s);
            }
            return plateLayouts.Item(iPlateNum) as PlateLayout;
        }

        /// <summary>
        /// Gets the total number of iWellTypes across the PlateLayoutsToRead
        /// </summary>
        public static int GetNumGroupsOfTypeOnPlatesToRead(Template template, int iWellType)
        {
            int num = 0;
            IPlateLayouts plateLayoutsToRead = template.PlateLayoutsToRead as IPlateLayouts;
            // The loop runs from 1 to Count inclusive because GetPlateLayoutToRead takes 1-based
            // plate numbers. If there are no plates, the result is 0.
            for (int i = 1; i <= plateLayoutsToRead.Count; i++)
            {
                IPlateLayout il = GetPlateLayoutToRead(template, i);
                // Adds the count of iWellType on this plate. For example, plates with 3 and 5
                // groups of the type give 8.
                num += il[iWellType];
            }
            return num;
        }

        public static string GetColourStringForWellType(WellTypesManager wtm, int iWellType)
        {
            //See MRunRes MSample.cpp "CMSample::RefreshPlateDisplay OnSelchangePlateGrid()" for details.
            WellType wt = wtm.WellTypes.GetByIndex(iWellType) as WellType;
            // The colour is stored as an OLE colour, which puts red in the low byte, so it is
            // converted with FromOle rather than FromArgb.
            uint colour = wt.BackgroundColour;
            System.Drawing.Color clr = System.Drawing.ColorTranslator.FromOle((int)colour);
            // Color.Name gives a known colour name when one matches, and otherwise a hex ARGB
            // string, for example "ff00ff80".
            return clr.Name;
        }

        /// <summary>
        /// Returns integer value of the current manta version instsalled. 
        /// If the manta version is 2.5.86, this will return 2500086.
        /// </summary>
        public static int GetMantaBuildNumber()
        {
            MADMINLib.MantaPaths md = new MADMINLib.MantaPaths();

            // FileVersionInfo.ToString produces a multi-line text dump, and the FileVersion line
            // is cut out of it.
            string s = FileVersionInfo.GetVersionInfo(Path.Combine(md.InstalledDir.ToString(), "MAdmin.dll")).ToString();
            s = s.Substring(s.IndexOf("FileVersion:"));
            // This strips the label and the ", " separators, which assumes a comma-separated
            // version string. For example, "2, 5, 0, 86" becomes "25086". If the format differs,
            // Int32.Parse throws FormatException.
            s = s.Substring(0, s.IndexOf("\r\n")).Replace("FileVersion:", "").Replace(", ", "");
            return Int32.Parse(s);
        }

        /// <summary>
        /// Returns the directory Manta is installed in.
        /// </summary>
        public static string GetMantaInstallDirectory()
        {
            MADMINLib.MantaPaths md = new MADMINLib.MantaPaths();
            return md.InstalledDir;
        }

        public static void LaunchAPR(string strFilename)
        {
            MADMINLib.MantaPaths mp = new MADMINLib.MantaPaths();
            // The file name is wrapped in quotes so that paths containing spaces reach MRunRes as
            // a single argument.
            Process.Start(mp.MRunResExe, "\"" + strFilename + "\"");
        }

        /// <summary>
        /// Reads the .APR file and determines if the ImportTemplate flag is entered
        /// </summary>
        /// <param name="assayProtocol">APR opened as an assay protocol</param>
        /// <returns></returns>
        public static bool DoesAPRImport(AssayProtocol assayProtocol)
        {
            return Manta2Helpers.GetMantaUsage(assayProtocol).IsImported;
        }

        /// <summary>
        /// Removes all Manta tmp files in the Manta Temp directory.
        /// </summary>
        public static int RemoveAllMantaTempFiles()
        {
            MADMINLib.MantaPaths mp = new MADMINLib.MantaPaths();
            // The return value is the total number of files deleted across both patterns.
            int count = FileHelpers.ZapFiles(mp.TempDir, "dz*.tmp");
            count += FileHelpers.ZapFiles(mp.TempDir, "*.mht"); //delete any intermediate MHTs used for the preview HTML stuff.
            return count;
        }

        /// <summary>
        /// Depending on how the template was loaded, it is possible the Plates layouts to read
        /// are the wrong length.  This checks the plate layouts to read and adjusts the length
        /// based on the number of plates imported.
        /// </summary>
        /// <param name="template"></param>
        public static void CheckMLO(Template template, int iPlatesImported)
        {
            PlateLayouts plateLayoutsToRead = template.PlateLayoutsToRead as PlateLayouts;
            Debug.Assert(plateLayoutsToRead != null);

            int iPlateNum = plateLayoutsToRead.Count;

            // When the counts already match, the template is left unchanged.
            if (iPlateNum == iPlatesImported)
                return; //nothing to do.

            if (iPlateNum > iPlatesImported)
                template.TruncatePlateLayoutsToRead(iPlatesImported);
            else //iPlateNum < iPlatesImported
                template.ExtendPlateLayoutsToRead(iPlatesImported);
        }

        /// <summary>
        /// This method checks the SampleTypes passed in to ensure that
        /// the definitions correspond to what's in the WellTypesManager.
        /// </summary>
        /// <param name="sampleTypes">SampleTypes</param>
        public static void VerifySampleTypesCorrespondsToWellTypesManager(List<SampleType> sampleTypes, WellTypesManager wtm)
        {
            WellTypes wellTypes = wtm.WellTypes;
            foreach (SampleType st in sampleTypes)
            {
                // Each Id is used as a WellTypes index. The as-cast leaves null when the entry is
                // not a WellType, and reading Name then throws NullReferenceException.
                WellType wellType = wellTypes.GetByIndex(st.Id) as WellType;
                // Names are compared with ordinal, case-sensitive string equality.
                if (wellType.Name != st.Name)
                {
                    string sMessage = String.Format("The specified SampleType: \"{0}\" does not correspond to the name used in the WellTypesManager: \"{1}\".  Verify the Id {2} specified in the SampleType corresponds to the WellTypesManager", st.Name, wellType.Name, st.Id);
                    throw new InvalidOperationException(sMessage);//Set the sample types to match those specified in the templates
                }
            }
        }

        /// <summary>
        /// Sample types is a map of Well Type ID's the Upload Service knows about and the attributes associated with each well.
        /// While digest doesn't utilize WellType 1, it uses it for plates that don't really exist in the template.  Therefore, an 
        /// unused type id must be defined for digest to function.  This method just makes sure that there is a 1=Unused type.
        /// </summary>
        public static void EnsureSampleTypesContainsUnused(List<SampleType> sampleTypes)
        {
            foreach (SampleType st in sampleTypes)
            {
                // If an entry with Id 1 already exists it is kept as it is, even if its name is
                // not "Unused".
                if (st.Id == 1)
                    return;
            }

            // The new entry goes at position 0 so the Unused type comes first in the list.
            sampleTypes.Insert(0, new SampleType()
            {
                Id = 1,
                Colour = System.Drawing.Color.White.Name,
                Name = "Unused"
            });
        }

        /// <summary>
        /// Creates Analysis Controls as defined by the Assay Protocol (transforms) and a Template.
        /// This call is necessary to populate the report with the contents (tables/plates/etc) defined
        /// by the Analysis Controls.  Under normal conditions, the Analysis Controls are made by MRunRes
        /// or MReadCfg or whatever and are stored in the ARS file.  Since we are not re-calculating they 
        /// won't be there so we need to instantiate them here by calling analysisControlFactory.Generate
        /// 
        /// This method should be called before calculations are performed.
        /// </summary>
        public static void SetupHiddenTransformControls(AssayProtocol assayProtocol, Template template, AssayResults assayResults)
        {
            //We need to add a hidden transform analysis control for each ITransformAnalysisControl
            MACONTROLSLib.AnalysisControlManager acgManager = new MACONTROLSLib.AnalysisControlManager();
            // The template has to be set on the manager before Generate uses it.
            acgManager.Template = template;

            NORMEREXLINKLib.AControlFactory analysisControlFactory = new NORMEREXLINKLib.AControlFactory();

            TRANSFORMSLib.TransformCollection allConfiguredTransformsForAssayProtocol = Manta2Helpers.GetConfiguredTransformsFromAssayProtocol(assayProtocol);
            for (int i = 0; i < allConfiguredTransformsForAssayProtocol.Count; i++)
            {
                // i runs from 0, while Item is 1-based, hence i + 1.
                TRANSFORMSLib.ITransform transform = (TRANSFORMSLib.ITransform)allConfiguredTransformsForAssayProtocol.Item(i + 1);

                TRANSFORMSLib.ITransformAnalysisControl itac = transform as TRANSFORMSLib.ITransformAnalysisControl;
                // Transforms that do not implement ITransformAnalysisControl have no control to
                // generate and are skipped.
                if (itac != null)
                {
                    try
                    {
                        analysisControlFactory.Generate(transform, acgManager, assayResults.LatestCalculatedVersion);
                    }
                    catch (AccessViolationException)
                    {
                        // The access violation is rethrown with a message pointing at the system
                        // settings to check. The original exception is not kept as an inner
                        // exception.
                        throw new ApplicationException("AccessViolationException in analysisControlFactory.Generate Check DEP is disabled in VISTA or use IIS 5 compat mode.");
                    }
                }
            }
        }

        /// <summary>
        /// Calls SetupHiddenTransformControls(ap,template,aresults).
        /// </summary>
        public static void SetupHiddenTransformControls(AssayResults assayResults)
        {
            AssayProtocol ap = GetLatestAssayProtocol(assayResults);
            Manta2Helpers.SetupHiddenTransformControls(ap, GetTemplateFromAssayProtocol(ap), assayResults);
        }

        /// <summary>
        /// Method to build the HTML file from an ARS file.  This method should
        /// be called after the version is calculated with DoCalculationForDisplay().
        /// 
        /// In addition, HTML link files are generated in a sub-directory named "images" in
        /// the same folder as the HTML file.
        /// 
        /// If successful, writes the HTML text to HTML filename specified.  If successfull,
        /// a series of sub-directories with images are also written to separate directory to be
        /// specified by the caller.
        /// 
        /// Returns true if the report was written to the HTML filename specified, false otherwise.
        /// </summary>
        public static bool BuildReportToHtml(Manta2ReportConversionOptions options, MREPORTLib.ReportBuilder reportBuilder, AssayResults assayResults, string filepathHtml)
        {
            Debug.Assert(!String.IsNullOrEmpty(filepathHtml));
            // Only checks that ".htm" appears somewhere in the path, so ".html" also passes.
            Debug.Assert(filepathHtml.Contains(".htm"));

            //Remove any existing HTML file
            QuavaRia.FileHelpers.ZapFile(filepathHtml);

            //In Manta, the images must be written to a separate folder.
            //We use the images folder and make sure it exists.
            string sHtmlFileDirectory = Path.GetDirectoryName(filepathHtml);
            // A bare file name has no directory, so there would be nowhere to put the images
            // folder beside it.
            if (String.IsNullOrEmpty(sHtmlFileDirectory))
                throw new JalraliaException("The full filepath (including directory) of the HTML must be specified.");

            Debug.Assert(Directory.Exists(sHtmlFileDirectory), "The target directory for the HTML output does not exist: " + filepathHtml);
            // The trailing backslash makes this a folder path, which the report builder needs for
            // image output.
            string sImagesFolder = Path.Combine(sHtmlFileDirectory, @"images\");
            options.BuiltImagesFolder = sImagesFolder;
            DirectoryHelpers.EnsureDirectoryExists(sImagesFolder);

            string sFilepathWrittenHtml = filepathHtml;

            FileHelpers.ZapFile(filepathHtml);//If the arf or doc file exists, zap it before running the report builder

            // Image links are written as absolute paths, so the HTML depends on the images folder
            // staying where it is.
            reportBuilder.HTMLLinksAsRelative = false;

            // sFilepathWrittenHtml and sImagesFolder are passed by ref because Build may change
            // them. The written path is compared with the requested one below.
            int iResult = reportBuilder.Build(assayResults, 2, false, ref sFilepathWrittenHtml, ref sImagesFolder, null);

            // -2 means images linked from the report are missing. This is raised as an exception
            // instead of returning false, because it shows the report was built before its setup
            // calls.
            if (iResult == -2)//The rtf file links to images which don't exist on the hard drive.
            {
                Debug.Assert(false, "Some of the linked files do not exist.  Ensure that Calculate and SetupHiddenTransformControls is called before producing building the report.");
                throw new JalraliaException("Some of the linked files do not exist.  Ensure that Calculate and SetupHiddenTransformControls is called before producing building the report.");
            }

            Debug.Assert(iResult == 1);
            Debug.Assert(sFilepathWrittenHtml == filepathHtml);

            // A different output path counts as failure even when iResult is 1, since callers
            // expect the file at filepathHtml.
            if (sFilepathWrittenHtml != filepathHtml)
            {
                DLogs.EventLogger.WriteDebugInformation("BuildReportToHtml failed. Return code = " + iResult + " Resulting HTML file does not match intended.  Intended result = " + filepathHtml + " actual result: " + sFilepathWrittenHtml);
                return false;
            }

            Debug.Assert(File.Exists(filepathHtml));
            // Any result other than 1 is treated as failure, including values other than -2.
            if (iResult != 1)//If ReportBuilder.Build() doesn't return a 1, then an error has ocurred.
            {
                DLogs.EventLogger.WriteDebugInformation("BuildReportToHtml failed. Return code = " + iResult + " OutputFilename = " + filepathHtml);
                return false;
            }

            return true;
        }

        private static void MakeReportThumnail(string strHtmlFilename)
        {
            // fix the quirks mode that Manta outputs so Thumbnail gets drawn with GDI
            HtmlFixer.FixManta25HtmlReport(strHtmlFilename);

            string sTargetPngFilename = System.IO.Path.ChangeExtension(strHtmlFilename, ".png");

            // The thumbnail is a PNG with the same base name as the HTML, rendered from the 1024
            // by 768 page size used here.
            HTMLHelpers.MakeHtmlPreviewThumbnailPng(strHtmlFilename, sTargetPngFilename, 1024, 768, 250);
            
        }

        /// <summary>
        /// Builds the XAML and images to the filepath specified.
        /// 
        /// Creates an HTML report using Manta2Helpers.BuildReportToHtml(assayResults, filepathHtml);
        /// Produces a XAML using Manta2HTMLConverter.HtmlToXamlConverter.ConvertHtmlToXaml();
        /// 
        /// Logs any relevant debugging information using DLogs.EventLogger logging
        /// 
        /// Note: it is the responsibility of the caller to ensure that the framework for this
        /// method has been correctly populated as described in Manta2Helpers.BuildReportToHtml(assayResults, filepathHtml);
        /// </summary>
        public static bool BuildReportToXamlString(Manta2ReportConversionOptions options, MREPORTLib.ReportBuilder reportBuilder, AssayResults assayResults, string filepathXaml, out string sXaml)
        {
            EventLogger.WriteDebugInformation("BuildReportToXamlString");
            Debug.Assert(!String.IsNullOrEmpty(filepathXaml));

            //Remove any existing file
            QuavaRia.FileHelpers.ZapFile(filepathXaml);

            // The intermediate HTML sits beside the XAML. For example, out\r.xaml uses out\r.htm,
            // which is deleted once conversion is done.
            string filepathHtml = Path.ChangeExtension(filepathXaml, "htm");

            if (Manta2Helpers.BuildReportToHtml(options, reportBuilder, assayResults, filepathHtml) == false)
            {
                sXaml = string.Empty;
                return false;
            }

            // Read with the system default ANSI encoding, so the report HTML is assumed to be
            // written in that code page.
            string sHtml = StringHelpers.LoadFromFile(filepathHtml, System.Text.Encoding.Default);
            Debug.Assert(!String.IsNullOrEmpty(sHtml));
            sXaml = Manta2HTMLConverter.HtmlToXamlConverter.ConvertHtmlToXaml(options, sHtml);

            Debug.Assert(!String.IsNullOrEmpty(sXaml));

            //Clean up intermediate files created during the process
            FileHelpers.ZapFile(filepathHtml);

            return true;
        }

        public static bool BuildReportToXamlFile(Manta2ReportConversionOptions options, MREPORTLib.ReportBuilder reportBuilder, AssayResults assayResults, string filepathXaml)
        {
            string sXaml;
            if (BuildReportToXamlString(options, reportBuilder, assayResults, filepathXaml, out sXaml) == false)
                return false;

            // The XAML is always written as UTF-8, whatever encoding the source HTML used.
            QuavaRia.FileHelpers.CreateUTF8FileFromString(sXaml, filepathXaml);

            return true;
        }

        /// <summary>
        /// Builds the XAML and images to the filepath specified.  Use flowDoc parameter
        /// to use as WPF elements.
        /// 
        /// Creates an HTML report using Manta2Helpers.BuildReportToHtml(assayResults, filepathHtml);
        /// Produces a XAML using Manta2HTMLConverter.HtmlToXamlConverter.ConvertHtmlToXaml();
        /// 
        /// Logs any relevant debugging information using DLogs.EventLogger logging
        /// 
        /// Note: it is the responsibility of the caller to ensure that the framework for this
        /// method has been correctly populated as described in Manta2Helpers.BuildReportToHtml(assayResults, filepathHtml);
        /// </summary>
        [STAThread]
        public static bool BuildReportToFlowDocument(Manta2ReportConversionOptions options, MREPORTLib.ReportBuilder reportBuilder, AssayResults assayResults, string filepath, out FlowDocument flowDocument)
        {
            EventLogger.WriteDebugInformation("BuildReportToFlowDocument");

            string sXaml;
            // filepath only decides where the intermediate files go. For XPS output, the .htm file
            // is derived from the .xps path.
            if (Manta2Helpers.BuildReportToXamlString(options, reportBuilder, assayResults, filepath, out sXaml) == false)
            {
                flowDocument = null;
                return false;
            }

            // XamlReader needs an STA thread when it builds WPF elements. The as-cast yields null
            // if the root element is not a FlowDocument, yet true is still returned.
            flowDocument = XamlReader.Load(new XmlTextReader(new StringReader(sXaml))) as FlowDocument;

            return true;
        }

        public static bool BuildReportToXps(Manta2ReportConversionOptions options, MREPORTLib.ReportBuilder reportBuilder, AssayResults assayResults, string filepathXps)
        {
            EventLogger.WriteDebugInformation("BuildReportToXps");

            FlowDocument flowDocument;
            if (Manta2Helpers.BuildReportToFlowDocument(options, reportBuilder, assayResults, filepathXps, out flowDocument) == false)
                return false;

            // The XPS file is written at A4 size. It replaces the intermediate path name that was
            // passed down, because that intermediate file has already been deleted.
            QuavaRia.FlowDocumentHelpers.SaveFlowDocAsA4Xps(filepathXps, flowDocument, 1u, true);

            return true;
        }

        /// <summary>
        /// Checks whether the BTrans module can be created to determine if the module should be licensed
        /// or not.
        /// </summary>
        public static bool IsBTransModuleInstalled()
        {
            BTRANSLib.TransformScanSum bT;
            try
            {
                // Creating the COM object is the check itself. A COMException, such as one for an
                // unregistered class, is read as the module not being installed.
                bT = new BTRANSLib.TransformScanSum();
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks whether the ITrans module can be created to determine if the module should be licensed
        /// or not.
        /// </summary>
        public static bool IsITransModuleInstalled()
        {
            try
            {
                // Same check as for BTrans: if creation fails with COMException, the module is
                // treated as absent.
                ITRANSLib.ITransformImportTableData iT = new ITRANSLib.TransformImportTableData();//search for "Manta.Transform.SimpleImportTable"
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks whether the MTrans module can be created to determine if the module should be licensed
        /// or not.
        /// </summary>
        public static bool IsMTransModuleInstalled()
        {
            MTRANSLib.TransformGroupData mT;
            try
            {
                // Same check: a COMException on creation means the module is treated as absent.
                mT = new MTRANSLib.TransformGroupData();
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
        }

        /// <summary>
        /// Launches MRunRes.exe with the edit paramters.  This opens the specified APR file
        /// for editing.  If the APR file does not exist, an exception is thrown.
        /// </summary>
        public static void EditAprMRunRes(string aprFilePath)
        {
            MADMINLib.MantaPaths m = new MADMINLib.MantaPaths();
            // The existence check happens before launching, so a missing file is reported to the
            // caller instead of inside MRunRes.
            if (File.Exists(aprFilePath) == false)
            {
                throw new FileNotFoundException(aprFilePath);
            }

            // /edit opens the protocol for editing. The quotes keep a path with spaces as a single
            // argument.
            Process.Start(m.MRunResExe, "/edit \"" + aprFilePath + "\"");
        }

        /// <summary>
        /// Demonstrates how to use the MCFitsLib library.
        /// 
        /// This method has no side effects.  Demonstrates how to use the MCFitsLib interop dll (so you don't have to).
        /// </summary>
        public static void InitMCFits()
        {
            MCFITSLib.MCFourParameter mcfour = new MCFITSLib.MCFourParameter();

            mcfour.LogDataX = true;

            mcfour.AddPoint(1000, 4.6);
            mcfour.AddPoint(1000, 7.6);
            mcfour.AddPoint(400, 14.4);
            mcfour.AddPoint(400, 15.5);
            mcfour.AddPoint(160, 26.2);
            mcfour.AddPoint(160, 23.7);
            mcfour.AddPoint(64, 37.3);
            mcfour.AddPoint(64, 40.9);
            mcfour.AddPoint(25.6, 53.6);
            mcfour.AddPoint(25.6, 48.8);
            mcfour.AddPoint(10.24, 69.9);
            mcfour.AddPoint(10.24, 75.5);
            mcfour.AddPoint(4.096, 81.2);
            mcfour.AddPoint(4.096, 81.2);
            mcfour.AddPoint(1.638, 86.6);
            mcfour.AddPoint(1.638, 86.0);

            MCFITSLib.FITERRORCODE iFitReturn;
            // The fit and interpolation codes are returned but never checked, because this method
            // is only a usage example.
            iFitReturn = mcfour.Fit();

            MCFITSLib.POLATECODE iPolateReturn;
            // With LogDataX set, x values are fitted on a log scale. This call finds the x for a
            // response of 2.2.
            double d = mcfour.CalculateX(2.2, out iPolateReturn);

        }

        public static MATRIXDATALib.PlatesData GetPlatesDataForMatrix(AssayResultVersion arv, int matrixNum, out int matrixIndexIntoPlatesData)
        {
            // matrixNum is 1-based across the raw matrices followed by the calculated matrices.
            if (matrixNum <= 0)
                throw new ArgumentException("matrixNum should be >= 1");

            MATRIXDATALib.PlatesData mRawData = arv.RawData as MATRIXDATALib.PlatesData;
            int rawDataMatrices = MantaExtensions.GetNumMatrices(mRawData);

            // Numbers up to the raw count point into the raw data. Higher numbers point into the
            // calculated data.
            if (matrixNum <= rawDataMatrices)
            {
                matrixIndexIntoPlatesData = matrixNum;
                return mRawData;
            }
            else
            {
                // This is re-based into the calculated data. For example, with 3 raw matrices,
                // matrixNum 5 becomes index 2 of CalculatedData.
                matrixIndexIntoPlatesData = matrixNum - rawDataMatrices;
                return arv.CalculatedData as MATRIXDATALib.PlatesData;
            }
        }
    }
}
