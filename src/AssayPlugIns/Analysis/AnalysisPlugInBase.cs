/*
 * Serves as a base for analysis plug-ins. It loads run details from an XML file and stores the
 * assay XML, reading plug-in settings by type name and the layout size from it. From the run
 * details it lazily derives and caches endpoint raw data, paired X/Y points, flagged positions and
 * per-transform table data. Reports are built in one of two ways: a Calculate result written as
 * UTF-8 XML and optionally converted to HTML, or a MantaAutomate run driven from an APR file.
 * LoadRunDetails and StoreAssayXml must run before the members that read run details or assay XML,
 * since those read the fields these calls set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using System.Globalization;
using System.Xml.Linq;
using Manta2Integration;

using AssayRun;
using AssayRun.Utility;
using static AssayRun.LayoutDetails;

using NormeRex.PlugIns.Interfaces;
using QuavaRia;
using System.Xml.XPath;
using NormeRex.PlugIns;
using XmlToExcel;
using AssayPlugIns.Utility;
using AssayPlugIns.Utility.LinqExtensions;
using IAnalysisPlugIn = NormeRex.PlugIns.Interfaces.IAnalysisPlugIn;
using IAnalysisAdvice = NormeRex.PlugIns.Interfaces.IAnalysisAdvice;
using AssayRunDetails = NormeRex.Data.Xml.AssayRunDetails;
using FileHelpers = AssayPlugIns.Utility.FileHelpers;
using StringHelpers = AssayPlugIns.Utility.StringHelpers;
using AssayRunDetailsAssayUserDataAnalysisOptions = NormeRex.Data.Xml.AssayRunDetailsAssayUserDataAnalysisOptions;

namespace AssayPlugIns.Analysis
{
    public abstract partial class AnalysisPlugInBase : AnalysisAdvice, IAnalysisPlugIn, IAnalysisAdvice
    {
        /// <summary>
        /// Maps one replicate of a dose group to its well index. It marks the wells in
        /// positionsOfGroup, then walks all wells in fill order (row by row when
        /// isDoseReplicateFileAcross, else column by column), numbering each consecutive run of
        /// doseReplicateCount marked wells as group 0, 1, 2 and so on. It then returns the
        /// doseReplicate-th well holding doseGroup, in ascending well order. Example: width 3,
        /// height 2, positions {0,1,3,4}, count 2, filled down: the order is 0,3,1,4, so group 1 is
        /// wells {1,4} and replicate 1 gives 4.
        /// </summary>
        public static int GetIndexForDose(IEnumerable<int> positionsOfGroup, int doseGroup, int doseReplicate, int doseReplicateCount, bool isDoseReplicateFileAcross, int layoutWidth, int layoutHeight)
        {
            int numWells = layoutHeight *layoutWidth;
            // -1 means the well is not in the group; it must stay distinct from every group
            // number, which starts at 0.
            int[] subReplicatesMap = new int[numWells];

            for (int wellIndex = 0; wellIndex < numWells; wellIndex++){
                subReplicatesMap[wellIndex] = -1;
            }
            foreach(int pos in positionsOfGroup) {
                // Any value other than -1 is enough to mark the well; ProcessSubRepPos later
                // overwrites it with the group number. A position outside 0..numWells-1 throws
                // IndexOutOfRangeException.
                subReplicatesMap[pos] = pos;
            }

            int repsDone = 0;
            int groupsProcessed = 0;

            if (isDoseReplicateFileAcross)
            {
                 for (int pos = 0; pos < numWells; pos++){
                    groupsProcessed = ProcessSubRepPos(doseReplicateCount, subReplicatesMap, pos, groupsProcessed, ref repsDone);
                 }
            }
            else
            {
                for (int col = 0; col < layoutWidth; col++)
                {
                    for (int row = 0; row < layoutHeight; row++)
                    {
                        // Wells are stored row-major, so row 1, column 2 on a 3-wide layout is
                        // well 5, even when the walk is column-first.
                        int pos = row * layoutWidth + col; ;
                        groupsProcessed = ProcessSubRepPos(doseReplicateCount, subReplicatesMap, pos, groupsProcessed, ref repsDone);
                    }
                }
            }

            int[] positionsOfGroupsSorted = subReplicatesMap.IndexesWhere(g => g == doseGroup).ToArray();
            // This throws when the requested group has no wells or has a partial trailing run. For
            // example, 5 marked wells with a count of 2 leave group 2 with a single well.
            if (positionsOfGroupsSorted.Length != doseReplicateCount)
                throw new InvalidProgramException("Dose Layout is invalid");

            // doseReplicate must be below doseReplicateCount, otherwise the array index throws.
            return positionsOfGroupsSorted[doseReplicate];            
        }

        /// <summary>
        /// Gives a marked well the current group number and counts it. After doseReplicateCount
        /// wells it advances the group and resets repsDone through the ref. Callers must pass the
        /// returned group number back in on the next call, or numbering restarts.
        /// </summary>
        static int ProcessSubRepPos(int doseReplicateCount, int[] subReplicatesMap, int pos, int groupsProcessed, ref int repsDone)
        {
            if (subReplicatesMap[pos] != -1) {
                subReplicatesMap[pos] =  groupsProcessed;
                repsDone++;
                if (repsDone == doseReplicateCount) {
                    groupsProcessed ++;
                    repsDone = 0;
                }
            }
            return groupsProcessed;
        }

        const string xpathMultiDilutionGroup = "/assay/Layouts/MultiDilutionGroup";
        const int multiDilutionGroupedTypeId = 6464;

        protected const int UNUSED = 1;
        protected const int STANDARD = 2;
        protected const int BLANK = 3;
        protected const int CONTROL = 4;
        protected const int UNKNOWN = 5;
        protected const int B0 = 24;
        protected const int ZERO = 27;

        /// <summary>
        /// Set by BuildXmlReport before Calculate runs, so GetAnalysisControlFilePath can derive
        /// paths from the report being built.
        /// </summary>
        string xmlFilePathOutput;
        ResultsAccess resultsAccessRawDataEndpoint;
        string assayRunDetailsUploadedFilePath;
        int[] _multiDilutionTypes;
        IEnumerable<Tuple<int, double>> multiDilutionGroupTuple;
        List<PlatePositions> _layoutListPlatePositionsOriginal;
        List<PlatePositions> _layoutListPlatePositionsOverriden;
        bool _isLayoutOverriden;
        List<SampleType> sampleTypes;
        bool? supportsCustomSampleIds;
        string[] customSampleIds;
        List<string[]> _customSampleIdsPerContainer;
        int _customSampleIdsPerContainerUserSampleIdType;
        AssayPlugIns.Data.KineticData _rawDataKinetic;

        /// <summary>
        /// Members that read AssayRunDetails, NumPlates, raw data or table data dereference this
        /// field, so this call has to come first.
        /// </summary>
        public void LoadRunDetails(string assayRunDetailsFilePath)
        {
            this.assayRunDetails = QuavaRia.XmlHelpers.Deserialize<AssayRunDetails>(assayRunDetailsFilePath);
        }

        /// <summary>
        /// Stores the XML before parsing its settings. XDocumentAssay parses the same text
        /// separately, on first access.
        /// </summary>
        public void StoreAssayXml(string assayXml)
        {
            this.AssayXml = assayXml;
            PopulateSettingsFromAssayXml(assayXml);
        }

        protected object Settings { get; private set; }
        protected Type SettingsType { get; private set; }

        /// <summary>
        /// Settings stay unset when the assay has no /assay/PlugIn element. The chart flag defaults
        /// to false, and both layout sizes default to 0 when their attributes are missing.
        /// </summary>
        void PopulateSettingsFromAssayXml(string assayXml)
        {
            XDocument xDoc = XDocument.Parse(assayXml);

            XElement xePlugIn = xDoc.XPathSelectElement("/assay/PlugIn");
            if (xePlugIn != null)
            {
               PopulateSettings(xePlugIn);
            }
     
            BuildAnalysisControl = xDoc.XPathEvaluateAttributeAsBoolean("/assay/@analysisChartControl", false);

            LayoutWidth = xDoc.XPathEvaluateAttributeAsInt("/assay/Layouts/@Width", 0);
            LayoutHeight = xDoc.XPathEvaluateAttributeAsInt("/assay/Layouts/@Height", 0);
        }

        protected bool BuildAnalysisControl { get; set; }

        /// <summary>
        /// The PlugIn element's Type attribute names both the child element to read, looked up in
        /// the plug-in namespace, and the class PlugInSettings.{Type} in this assembly that the
        /// element is deserialized into. A missing Type attribute throws.
        /// </summary>
        void PopulateSettings(XElement plugInElement)
        {
            string settingType = plugInElement.Attribute("Type").Value;

            string ns = "http://www.normerex/plugins";
            XNamespace xNamespace = ns;

            XElement xeNode = plugInElement.Document.XPathSelectElement("/assay/PlugIn").Element(xNamespace + settingType);
            if (xeNode != null)
            {
                if (xeNode.Name.NamespaceName != ns)
                    xeNode.Name = xNamespace + xeNode.Name.LocalName;

                string typeAsString = string.Format("PlugInSettings.{0}", settingType);
                this.SettingsType = System.Reflection.Assembly.GetExecutingAssembly().GetType(typeAsString);

                using (System.IO.StringWriter sw = new StringWriter())
                {
                    // The element is saved on its own, with its namespace, so the deserializer
                    // sees a standalone document for the settings type.
                    xeNode.Save(sw);
                    Settings = XmlHelpers.DeserializeString(sw.ToString(), SettingsType);
                }
            }
        }

        /// <summary>
        /// The intermediate XML goes beside the output with its extension replaced, so out.html
        /// gives out.Report.xml. HTML is produced only when that XML was built.
        /// </summary>
        public bool BuildHtmlReport(string filePathOutput, string htmlHeaderAdditions)
        {
            string xmlFilePath = Path.ChangeExtension(filePathOutput, "Report.xml");
            bool success = BuildXmlReport(xmlFilePath);

            if (success)
                XmlToExcelManager.Convert(xmlFilePath, filePathOutput, FileSaveFormat.Html);

            return success;
        }

        protected string GetAnalysisControlFilePath(int i = 0)
        {
            // xmlFilePathOutput is null until BuildXmlReport has run, so call this only during or
            // after a report build.
            return PathHelpers.ConvertReportPathToAnalysisControlFilePath(xmlFilePathOutput, i);
        }

        public virtual bool BuildXmlReport(string filePathOutput)
        {
            // Stored before Calculate so derived analysis-control paths refer to this report.
            xmlFilePathOutput = filePathOutput;
            XDocument xDoc = Calculate();
            // A null from Calculate signals that no report could be made; no file is written then.
            if (xDoc == null)
                return false;

            WriteXmlToFile(filePathOutput, xDoc);
            return true;
        }

        protected static void WriteXmlToFile(string filePathOutput, XDocument xDoc)
        {
            FileHelpers.CreateFileFromString(xDoc.ToString(), filePathOutput, Encoding.UTF8);    
        }

        public virtual bool WasAnalysisControlProduced(int id)
        {
            return false;
        }

        protected bool BuildReportFromMantaApr(string filePathApr, string filePathRawData, string filePathOutput, bool setupProtocol)
        {
            MantaAutomate mantaAutomate;
            MREPORTLib.ReportBuilder reportBuilder;
            // Creates the automation object and report builder for a single plate, then calculates
            // and renders HTML through the overload below.
            PrepareForBuildReport(filePathApr, filePathRawData, filePathOutput, out mantaAutomate, out reportBuilder);
           
            return BuildReportFromMantaApr(filePathOutput, mantaAutomate, reportBuilder, setupProtocol);
        }

        /// <summary>
        /// Same calculation choice as the HTML path, but writes results XML stamped with the assay
        /// id instead of building a report.
        /// </summary>
        protected static void BuildXmlFromMantaApr(string xmlFilePathOutput, MantaAutomate mantaAutomate, bool setupProtocol, string assayIdToProcess)
        {
            if (setupProtocol)
                mantaAutomate.SetupProtocolResultsAndCalculate();
            else
                mantaAutomate.Calculate();

            BuildXml(xmlFilePathOutput, mantaAutomate, assayIdToProcess);
        }

        /// <summary>
        /// Calculates the run (the protocol set up first, or only the calculation) and builds the report of its results
        /// as HTML to the output file; false when the report builder builds none.
        /// </summary>
        protected static bool BuildReportFromMantaApr(string filePathOutput, MantaAutomate mantaAutomate, MREPORTLib.ReportBuilder reportBuilder, bool setupProtocol)
        {
            if (setupProtocol)
                mantaAutomate.SetupProtocolResultsAndCalculate();
            else
                mantaAutomate.Calculate();

            mantaAutomate.OutputFilename = filePathOutput;
            return mantaAutomate.BuildReportAsHtml(reportBuilder);
        }

        /// <summary>
        /// Writes the results of the calculated run as results XML (the layout, the data by position and group, the
        /// analysis) to the output file, its root naming the assay processed.
        /// </summary>
        protected static void BuildXml(string xmlFilePathOutput, MantaAutomate mantaAutomate, string assayIdToProcess)
        {
            mantaAutomate.BuildAssayResultsXml(xmlFilePathOutput);

            XDocument xDoc = XDocument.Load(xmlFilePathOutput);
            // The file written by the automation is reloaded only to set this attribute on its
            // root and save it back to the same path.
            xDoc.Root.SetAttributeValue("AssayId", assayIdToProcess);
            xDoc.Save(xmlFilePathOutput);
        }

        protected static void PrepareForBuildReport(string filePathApr, string filePathRawData, string filePathOutput, out MantaAutomate mantaAutomate, out MREPORTLib.ReportBuilder reportBuilder)
        {
            // Configured for one plate, with raw data imported from the file rather than from
            // plates data.
            mantaAutomate = new MantaAutomate
            {
                APRFilename = filePathApr,
                RawDataToImportFilename = filePathRawData,
                OutputFilename = filePathOutput,
                UsePlatesData = false,
                NumPlates = 1
            };

            // added to get Assay Spec Graph screen below Example Report
            mantaAutomate.GraphicWidth = 480;
            mantaAutomate.GraphicHeight = 360;
            // to get the end of report link if not an Assay Spec Report
            mantaAutomate.ReportFormat = ReportFormat.ReportFormatEmbedded;

            // Creates the report builder (class id 7474AF46-215A-11D5-8498-0050DAE00239; no COM here:
            // its stand-in is created).
            reportBuilder = new MREPORTLib.ReportBuilder();

            // Preview mode with an empty help link text and URL.
            reportBuilder.PreviewMode = true;
            reportBuilder.ReportHelpLinkUrl = "";
            reportBuilder.ReportHelpLinkText = "";
        }

        /// <summary>
        /// Builds a sibling path from the report's name plus a suffix, so C:\r\out.html with
        /// "_tmp.xml" gives C:\r\out_tmp.xml. The helper then makes that name unique against
        /// existing files.
        /// </summary>
        protected string CreateTempFilePath(string filePathReportOutput, string suffix)
        {
            string filePathTempOutput = Path.Combine(Path.GetDirectoryName(filePathReportOutput), string.Format("{0}{1}", Path.GetFileNameWithoutExtension(filePathReportOutput), suffix));
            return FileHelpers.CreateFilenameUniqueFromExisting(filePathTempOutput);
        }

        public int[] TableTargetNums { get; set; }

        public string[][] TableData { get; set; }

        public string OverrideMloFilePath { get; set; }

        protected string[] GetTableDataForTarget(int target)
        {
            // Reads the backing field directly; it gives the same result as
            // GetTableDataAsString(target).
            return GetTableDataAsString(assayRunDetails, target);
        }

        public string AprFolder { get; set; }

        /// <summary>
        /// The body and header additions are inserted as they are, without escaping.
        /// Encoding.Default depends on the runtime: the ANSI code page on .NET Framework, UTF-8 on
        /// .NET Core.
        /// </summary>
        public static void CreateHtmlFileFromBody(StringBuilder sbBody, string filePathOutput, string htmlHeaderAdditions)
        {
            StringBuilder sbHtml = new StringBuilder();
            sbHtml.AppendFormat("<html><head>{0}</head><body>{1}</body></html>", htmlHeaderAdditions, sbBody.ToString());

            FileHelpers.CreateFileFromString(sbHtml.ToString(), filePathOutput, Encoding.Default);
        }

        /// <summary>
        /// The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
        /// </summary>
        public int GetParamDataAsInt(int target)
        {
            // at currently no way to distinguish if param real is an int
            return (int)GetParamDataAsDouble(target);
        }

        public double GetParamDataAsDouble(int target)
        {
            // A parameter is a table holding exactly one value; any other length throws.
            double[] data = GetTableDataAsDouble(target);
            if (data.Length != 1)
                throw new InvalidProgramException();
            return data[0];
        }

        public string GetParamDataAsString(int target)
        {
            string[] data = GetTableDataAsString(target);
            if (data.Length != 1)
                throw new InvalidProgramException();
            return data[0];
        }

        public double[] GetTableDataAsDouble(int target)
        {
            return GetTableDataAsDouble(AssayRunDetails, target);
        }

        public string[] GetTableDataAsString(int target)
        {
            return GetTableDataAsString(AssayRunDetails, target);
        }

        public static double[] GetTableDataAsDouble(AssayRunDetails assayRunDetails, int target)
        {
            // double.Parse uses the invariant culture, so the decimal separator does not depend on
            // the machine's locale.
            return GetTableDataAsString(assayRunDetails, target).Select(i => double.Parse(i, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// ArrayTransNums is a CSV of transform numbers parallel to TableData, and the first match
        /// picks the entry. For example, "3,7,9" with target 7 gives index 1, so TableData[1] is
        /// split as CSV.
        /// </summary>
        public static string[] GetTableDataAsString(AssayRunDetails assayRunDetails, int target)
        {
            int[] arrayTransNums = assayRunDetails.Assay.ArrayTransNums.SplitCsvAsInt();
            if (arrayTransNums.Length != assayRunDetails.Assay.UserData.TableData.Length)
                throw new InvalidProgramException("Problem with trans number data.  This can happen if the ordering of tables in the assay xml has changed since the previous run data was created.  This can affect the assay assocations, in this case use resetme.aspx to remove all assay associations. ");

            int detailIndex = 0;
            foreach (int transNum in arrayTransNums)
            {
                if (transNum == target)
                    break;
                detailIndex++;
            }

            if (detailIndex >= arrayTransNums.Length)
                throw new InvalidProgramException("There is no target transform with this number");

            string tableData = assayRunDetails.Assay.UserData.TableData[detailIndex];

            // temp fix for issue with empty strings when user deletes last param column
            return QuavaRia.StringHelpers.SplitCsvAsString(tableData, false);
        }

        protected void OutputTableRawData(StringBuilder sb, double[] rawData, int plateNum, int width = 12, int height = 8)
        {
            // Flagged positions are 1-based well numbers, hence the index + 1 check below.
            int[] flaggedPositions = GetFlaggedPositions(plateNum);

            sb.Append("<table>");
            int index = 0;
            // Writes rawData row-major as a height by width HTML table, striking flagged wells
            // with del. rawData needs at least width × height values (96 for the 12 × 8 default).
            for (int rowNo = 0; rowNo < height; rowNo++)
            {
                sb.Append("<tr>");
                for (int columnNo = 0; columnNo < width; columnNo++)
                {
                    sb.Append("<td>");
                    bool flagged = flaggedPositions.Contains(index + 1);
                    if (flagged)
                        sb.Append("<del>");
                    sb.AppendFormat("{0}", rawData[index++]);
                    if (flagged)
                        sb.Append("</del>");
                    sb.Append("</td>");
                }
                sb.Append("</tr>");
            }
            sb.Append("</table>");
        }

        int[] GetFlaggedPositions(int plateNum)
        {
            // Rebuilds the whole list on each call rather than using the cached FlaggedPositions.
            return GetFlaggedPositions()[plateNum];
        }

        /// <summary>
        /// Returns one array per plate. Only the first Flagged entry is parsed, and it applies to
        /// plate 0; every other plate gets an empty array.
        /// </summary>
        List<int[]> GetFlaggedPositions()
        {
            List<int[]> flaggedPositions = new List<int[]>();
            if (this.AssayRunDetails.Assay.UserData.Flagged == null)
            {
                for (int index = 0; index < this.NumPlates; index++)
                    flaggedPositions.Add(new int[]{});
            }
            else
            {
                string flagStr = this.AssayRunDetails.Assay.UserData.Flagged.FirstOrDefault()?.Value;
                if (!string.IsNullOrEmpty(flagStr))
                {
                    int[] flagged = flagStr.SplitCsvAsInt();
                    flaggedPositions.Add(flagged);
                }
                else
                    flaggedPositions.Add(new int[] { });

                // Starts at 1 because plate 0 was added above.
                for (int index = 1; index < this.NumPlates; index++)
                    flaggedPositions.Add(new int[] { });
                }

            // This guards the per-plate shape. With Flagged present but NumPlates 0, the list
            // holds one entry and this throws.
            if (flaggedPositions.Count != NumPlates)
                throw new InvalidProgramException();
            
            return flaggedPositions;
        }

        protected void OutputFlagList(StringBuilder sb)
        {
            sb.AppendFormat("<p>Flagged Positions: {0}</p>", this.AssayRunDetails.Assay.UserData.Flagged);
        }

        private AssayRunDetails assayRunDetails;
        public AssayRunDetails AssayRunDetails
        {
            get
            {
                return this.assayRunDetails;
            }
        }

        private List<int[]> flaggedPositions;
        public List<int[]> FlaggedPositions
        {
            get
            {
                // Computed once; later changes to the run details are not seen.
                if (this.flaggedPositions == null)
                    this.flaggedPositions = GetFlaggedPositions();
                return this.flaggedPositions;
            }
        }

        public int NumPlates
        {
            get
            {
                return this.assayRunDetails.Assay.UserData.RawData.NumPlates;
            }
        }

        public bool IncludeUnknownSampleWarnings
        {
            get
            {
                // False unless analysis options exist and the value is marked as specified.
                AssayRunDetailsAssayUserDataAnalysisOptions ao = AssayRunDetails.Assay.UserData.AnalysisOptions;
                if(ao != null)
                {
                    if(ao.IncludeUnknownSampleWarningsSpecified)
                    {
                        return ao.IncludeUnknownSampleWarnings;
                    }
                }
                return false;
            }
        }

        public double[] GetRawDataEndpointForPlate(int plateNum, bool convertFlaggedToNaN = false)
        {
            if (plateNum >= RawDataEndpoint[plateNum].Length)
                throw new ArgumentException();

            // The unconverted array is the cached instance itself, so callers must not modify it.
            if (!convertFlaggedToNaN)
                return RawDataEndpoint[plateNum];
            else
                return ConvertFlaggedToNaN(RawDataEndpoint[plateNum], plateNum);
        }

        double[] ConvertFlaggedToNaN(double[] rawData, int plateNum)
        {
            int[] flaggedPositions = GetFlaggedPositions(plateNum);
            // Cloned so that setting NaN does not alter the cached RawDataEndpoint arrays.
            rawData = (double[])rawData.Clone();

            foreach (int flaggedWell in flaggedPositions)
            {
                // wells go 1,2,3... in assay file and requires -1 for zero index
                rawData[flaggedWell - 1] = Double.NaN;
            }

            return rawData;
        }

        /// <summary>
        /// Meaningful only after RawDataEndpoint has been read, since that getter sets it.
        /// </summary>
        public bool AnyEndpointUnread
        {
            get; private set;
        }

        List<double[]> rawDataEndpoint;
        public List<double[]> RawDataEndpoint
        {
            get
            {
                if (this.rawDataEndpoint == null)
                {
                    bool anyEndpointUnread;
                    // Parses the raw contents once into one array per plate, recording whether any
                    // endpoint was unread.
                    this.rawDataEndpoint = ReadingsAnalysis.ExtractPlatesDataAsEndpoint(this.assayRunDetails.Assay.UserData.RawData.Contents.Value, out anyEndpointUnread);
                    AnyEndpointUnread = anyEndpointUnread;
                }    
                 return this.rawDataEndpoint;
            }
        }

        double[] rawDataPairedPointsX;
        public double[] RawDataPairedPointsX
        {
            get
            {
                if (this.rawDataPairedPointsX == null)
                    SetupRawDataPairedPoints();
                return this.rawDataPairedPointsX;
            }
        }

        double[] rawDataPairedPointsY;
        public double[] RawDataPairedPointsY
        {
            get
            {
                if (this.rawDataPairedPointsY == null)
                    SetupRawDataPairedPoints();
                return this.rawDataPairedPointsY;
            }
        }

        void SetupRawDataPairedPoints()
        {
            // Fills both arrays in one call, so reading either property sets up the other.
            ReadingsAnalysis.SplitAsXYDoubles(this.assayRunDetails.Assay.UserData.RawData.Contents.Value, out this.rawDataPairedPointsX, out this.rawDataPairedPointsY);
        }

        public string AssayXml { get; private set; }
        XDocument xDocumentAssay;
        /// <summary>
        /// Parsed lazily from AssayXml, which throws while empty. The setter replaces the cache,
        /// which is then not tied to AssayXml.
        /// </summary>
        public XDocument XDocumentAssay
        {
            get
            {
                if (this.xDocumentAssay == null)
                {
                    if (string.IsNullOrEmpty(this.AssayXml))
                        throw new InvalidProgramException("AssayXml not set");
                    this.xDocumentAssay = XDocument.Parse(this.AssayXml);
                }
                return this.xDocumentAssay;
            }
            set
            {
                this.xDocumentAssay = value;
            }
        }

        /// <summary>
        /// Returns the TransNum of the first ParamTable whose DataType matches, or -1 when none
        /// does. A matching table without TransNum throws.
        /// </summary>
        int GetTransNumWithParamTableDataType(string dataType)
        {
            string xpath = string.Format("/assay/sections/section/ParamTable[@DataType='{0}']", dataType);
            XElement xe = XDocumentAssay.XPathSelectElement(xpath);
            if (xe == null)
                return -1;

            string transNum = xe.Attribute("TransNum").Value;
            return int.Parse(transNum);
        }

        public int GetConcentrationValuesTransformNum()
        {
            return GetTransNumWithParamTableDataType("StandardConcs");
        }

        int[] arrayTransNums;
        /// <summary>
        /// Returns null, without caching, while the run details list no transform numbers.
        /// Otherwise the CSV is parsed once.
        /// </summary>
        public int[] ArrayTransNums
        {
            get
            {
                if (this.arrayTransNums == null)
                {
                    if(string.IsNullOrEmpty(this.AssayRunDetails.Assay.ArrayTransNums))
                    {
                        return null;
                    }
                    this.arrayTransNums = StringHelpers.SplitCsvAsInt(this.AssayRunDetails.Assay.ArrayTransNums);
                }
                    return this.arrayTransNums;
            }
        }

        public string[] GetTableDataForTransNum(int transNum)
        {
            // The position in ArrayTransNums selects the parallel TableData entry.
            int index = ArrayTransNums.IndexWhere(i => i == transNum);
            if (index == -1)
                throw new ArgumentException("There is no table data with transNum: " + transNum);

            string dataStr = this.AssayRunDetails.Assay.UserData.TableData[index];
            return dataStr.SplitCsvAsString(false);
        }

        /// <summary>
        /// Splits dataAll into per-container chunks for one sample usage. Consecutive matching
        /// sample types with the same ContainerId form a chunk, whose size takes that many strings
        /// in order. Example: matching types in containers 1,1,2 give sizes [2,1], so [a,b,c]
        /// yields [a,b] and [c]. As an iterator, sample types are populated only when enumeration
        /// starts.
        /// </summary>
        public IEnumerable<string[]> SplitStringTableByTypeAndContainer(int sampleType, string[] dataAll)
        {
            if (this.sampleTypes == null)
                PopulateSampleTypes();

            List<int> chunkSizes = new List<int>();
            
            int current = -1;
            int chunkSize = 0;
            foreach (SampleType sid in this.sampleTypes)
            {
                if (sid.Usage != sampleType)
                    continue;
                // A container that reappears after another starts a new chunk rather than
                // extending its earlier one.
                if ((current != -1) && (sid.ContainerId != current))
                {
                    chunkSizes.Add(chunkSize);
                    chunkSize = 0;
                }
                chunkSize++;
                current = sid.ContainerId;
            }
            // Adds the last run; with no matching types this adds 0, which is skipped below, so
            // nothing is yielded.
            chunkSizes.Add(chunkSize);

            int start = 0;
            foreach (int chunkSize2 in chunkSizes)
            {
                if (chunkSize2 == 0)
                    continue;
                IEnumerable<string> data = dataAll.Skip(start).Take(chunkSize2);
                // Advanced before the empty check, so a skipped chunk still consumes its entries.
                // First throws if dataAll has run out.
                start += chunkSize2;

                if (data.First().Length == 0)
                    continue;

                yield return data.ToArray();
            }
        }

        protected static IEnumerable<XAttribute> GetReplicateOrienatationSettings(ReportResults results)
        {
            // Copies the results' replicate orientation and group separator style into report
            // attributes.
            return ReportElements.ReportElementHelpers.NewAttributesReplicateOrienatationSettings(results.ReplicateOrienatation, results.GroupSeparatorStyle);
        }
    }
}
