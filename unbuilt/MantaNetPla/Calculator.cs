using MantaNetPla.Model;
using MantaNetPlaSettings;
using PlaUi.Utility;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using System.Globalization;

namespace MantaNetPla
{
	/// <summary>
	/// Excluded from COM even though the assembly uses COM interop; callers reach it only through
	/// managed code.
	/// </summary>
	[ComVisible(false)]
	static class Calculator
	{
		/// <summary>
		/// Runs the parallel-line plug-in on a fixed 12x8 single-plate grid; the control file text
		/// is read but the returned value is the report XML only.
		/// </summary>
		internal static string Test()
		{
			int radius = 10;
			// Width 12 and height 8 give 96 wells, matching the 8 rows of 12 readings below.
			string assayXml = BuildAssayXml("<Acceptance PercentageRange='10'></Acceptance><Method Fit='4PL' ConstraintA='5' ConstraintD='25' />",
				12, 8);

			string assayRunDetailsXml = 
				BuildAssayRunDetailsXml
				(
	@"          292	289	293	290	291	291	290	291	291	291	291	291
          290	284	282	284	285	293	294	299	291	291	291	257
          279	257	279	273	282	284	293	277	291	291	291	178
          228	178	228	222	237	227	219	221	291	274	291	106
          136	106	136	152	139	140	141	120	224	199	224	84
          95	84	93	102	100	105	92	93	121	121	121	85
          87	80	79	79	89	92	96	78	82	86	82	84
          86	80	81	82	89	84	85	89	82	86	82	86",

					// numPlates
					1,
					// flagged positions
					Enumerable.ToList(Enumerable.Empty<int>()),
					// concentrations
					"1,0.5,0.25,0.125,0.0625,0.03125,0.015625,0.0078125",
					// layout
					 @"<Layout Type='Default' Data='2,1,5,1,5,2,5,3,5,4,5,5,5,6,5,7,5,8,5,9,5,10,5,11,2,1,5,1,5,2,5,3,5,4,5,5,5,6,5,7,5,8,5,9,5,10,5,11,2,1,5,1,5,2,5,3,5,4,5,5,5,6,5,7,5,8,5,9,5,10,5,11,2,1,5,1,5,2,5,3,5,4,5,5,5,6,5,7,5,8,5,9,5,10,5,11,2,1,5,1,5,2,5,3,5,4,5,5,5,6,5,7,5,8,5,9,5,10,5,11,2,1,5,1,5,2,5,3,5,4,5,5,5,6,5,7,5,8,5,9,5,10,5,11,2,1,5,1,5,2,5,3,5,4,5,5,5,6,5,7,5,8,5,9,5,10,5,11,2,1,5,1,5,2,5,3,5,4,5,5,5,6,5,7,5,8,5,9,5,10,5,11' UsersLayoutId='1' IsMultiple='false' />",
					// sampleIds
					"Unknown1,Unknown1,Unknown1,Unknown1,Unknown1,Unknown1,Unknown1,Unknown1,Unknown1,Unknown1",
					// default developer settings
					radius,
					// dose replicates
					1,
					// dose replicates direction
					"Across"
				);

			string reportXmlPath;
			string assayRunDetailsPath = CreateAssayRunDetailsFilePath(out reportXmlPath);
			File.WriteAllText(assayRunDetailsPath, assayRunDetailsXml);
			// Need to ensure that the report is generated in the same folder as the assay Run Details file
			string outputFolder = Path.GetDirectoryName(assayRunDetailsPath);
			string assayApr;
			var report = AssayPlugIns.Utility.PlugInAutomate.GenerateXmlReportFromPlugInToFolder(outputFolder, "AssayPlugIns", "AssayPlugIns.ParallelLine", assayRunDetailsPath, assayXml, out assayApr);
			string reportXml = report.ToString();

			string analysisApc = AssayPlugIns.Utility.PathHelpers.ConvertReportPathToAnalysisControlFilePath(reportXmlPath, 0);

			string analysisControlFileText = File.ReadAllText(analysisApc);

			return reportXml;
		}

		/// <summary>
		/// Builds the run-details XML as raw text, so every argument is inserted unescaped and must
		/// already be valid XML content.
		/// </summary>
		static string BuildAssayRunDetailsXml(
			string readingsGrid,
			int numPlates,
			List<int> flaggedPositions,
			// Layout
			string concentrationCsv,
			string layout,
			string sampleIdsCsv,
			// default developer settings
			double percentageRange,
			int doseReplicateCount,
			string doseReplicateFillDirection)
		{
			// The Flagged element is left out entirely when no positions are flagged, rather than
			// written with an empty list.
			string flaggedXml = "";
			if (flaggedPositions.Count > 0)
			{
				flaggedXml = $"<Flagged><Positions>{string.Join(",", flaggedPositions)}</Positions></Flagged>";
			}

			// The TableData items are positional: concentrations, sample ids, percentage range,
			// dose replicate count, then fill direction; reordering them changes what the plug-in
			// reads.
			string result = $@"<AssayRunDetails ReportId='' ReportExt='htm'>
  <User Id='' IsPremium='true' />
  <System Root='' MantaBuild='0' Date='' Time='' DecimalSeparator='.' AprFolder='' />
  <Assay Id='0' AprFilePath='' ArrayTransNums='1,2,0,3,4'>
    <UserData> 
    {flaggedXml}
      <TableData>
        <Item>{concentrationCsv}</Item>
        <Item>{sampleIdsCsv}</Item>
        <Item>{percentageRange.ToString(CultureInfo.InvariantCulture)}</Item>
        <Item>{doseReplicateCount}</Item>
        <Item>{doseReplicateFillDirection}</Item>
      </TableData>
      <RawData IsGridMode='true' NumPlates='{numPlates}' RawDataFilePath='Results\b4ec0a19-83b7-4340-87e4-b8181cb8e737\RawData\Grid\ff9e2954-540c-48d7-8550-d8ce6c24c3ca.txt'>
        <Contents>
         {readingsGrid}
        </Contents>
      </RawData>
      {layout}
      <AnalysisOptions IncludeUnknownSampleWarnings='false' />
    </UserData>
  </Assay></AssayRunDetails>";

			return result;
		}

		/// <summary>
		/// Layout width times height should match the number of readings per plate in the run
		/// details.
		/// </summary>
		static string BuildAssayXml(string plaSettingsString, int layoutWidth, int layoutHeight)
		{

			string result = $@"<assay><Layouts Width='{layoutWidth}' Height='{layoutHeight}' Type='Microplate'><SampleTypes><SampleType Id='1' Name='Unused' Colour='White' /><SampleType Id='2' Name='Standard' Colour='Red' /><SampleType Id='5' Name='Unknown' Colour='Lime' /><SampleType Id='4' Name='Control' Colour='Aqua'/><SampleType Id='3' Name='Blank' Colour='Yellow'/><SampleType Id='24' Name='B0' Colour='#FFD080'/> <SampleType Id='25' Name='NSB' Colour='#FF80FF'/></SampleTypes> </Layouts><PlugIn Type='ParallelLine'><ParallelLine xmlns='http://www.normerex/plugins'>{plaSettingsString}</ParallelLine></PlugIn></assay>";

			return result;
		}

		/// <summary>
		/// GetTempFileName creates a zero-length file, which is deleted so only the unique name is
		/// reused for both paths.
		/// </summary>
		static string CreateAssayRunDetailsFilePath(out string reportXmlPath)
		{
			string tempPath = Path.GetTempFileName();
			File.Delete(tempPath);
            // Both paths share the temp stem, e.g. tmp1A.tmp gives tmp1A.assayRunDetails.xml and
            // tmp1A.Report.xml.
            string assayRunDetailsPath = Path.ChangeExtension(tempPath, ".assayRunDetails.xml");
			reportXmlPath = Path.ChangeExtension(tempPath, ".Report.xml");
            return assayRunDetailsPath;
		}

		/// <summary>
		/// Returns the report XML and, through the out parameters, extra report HTML and a chart
		/// PNG moved to its own temp file that the caller then owns.
		/// </summary>
		public static string Calculate(
			List<double[]> plateReadings,
			List<int> flaggedPositions,
			DoseLayoutSettings dsl,
			// Layout
			string layoutXmlString,
			int layoutWidth,
			int layoutHeight,
			// Pla settings (serialised as XML) from the Pla app
			string settingsXml,
			// The HTML blobs for summary stats and unknown sample report, act as templates for the AssayPlugins report
			string blobsHtml,
			// Output: additional HTML which we want to include in our own stats plugin analysis report
			out string additionalReportHtml,
			// Output: path to the summary stats chart PNG
			out string chartSrcPng
			)
		{
			string assayXml = BuildAssayXml(layoutWidth, layoutHeight, settingsXml);
			string assayRunDetailsXml = BuildAssayRunDetailsXml(plateReadings, flaggedPositions, dsl, layoutXmlString, settingsXml);

			// The report path is derived from the same temp stem so that the control file path and
			// the chart can be found from it afterwards.
			string assayRunDetailsPath = CreateAssayRunDetailsFilePath(out string reportXmlPath);
			File.WriteAllText(assayRunDetailsPath, assayRunDetailsXml);
			// Need to ensure that the report is generated in the same folder as the assay Run Details file
			string outputFolder = Path.GetDirectoryName(assayRunDetailsPath);
			var report =AssayPlugIns.Utility.PlugInAutomate.GenerateXmlReportFromPlugInToFolder(outputFolder, "AssayPlugIns", "AssayPlugIns.ParallelLine", assayRunDetailsPath, assayXml, out string assayApr);
			string reportXml = report.ToString();

			string analysisApc = AssayPlugIns.Utility.PathHelpers.ConvertReportPathToAnalysisControlFilePath(reportXmlPath, 0);


			// Need to build the additional report HTML and chart from this single plugin report
			additionalReportHtml = ReportXmlToMantaHtml.ConvertReportXmlToMantaHtml(reportXml, blobsHtml);

			// Must run before the report XML file is deleted below, because the chart is produced
			// by converting that file.
			chartSrcPng = BuildReportChartImage(reportXmlPath);

			// cleanup
			File.Delete(reportXmlPath);
			// The run-details file written above is not deleted here.
			File.Delete(analysisApc);

			return reportXml;
		}

		static string BuildAssayRunDetailsXml(List<double[]> plateReadings,
			List<int> flaggedPositions,
			DoseLayoutSettings dsl,
			string layoutXmlString,
			string settingsXml)
		{
			// Concentrations are written with the invariant number format, matching the run
			// details' declared '.' decimal separator.
			string concentrationCsv = string.Join(",", dsl.Concentrations.Select(c => System.Convert.ToString(c, CultureInfo.InvariantCulture)));
			string sampleIdsCsv = string.Join(",", dsl.SampleIds);

			// Convert from Settings Xml to Settings
			MantaNetPlaSettings.MantaNetPlaSettings mantaNetPlaSettings = DeserializeSettingsXml(settingsXml);

			// Each list entry is one plate, and the plate count is taken from that list.
			int numPlates = PlateReadingsToString(plateReadings, out string readingsGrid);



			string result = BuildAssayRunDetailsXml(
				readingsGrid,
				numPlates,
				flaggedPositions,
				concentrationCsv,
				layoutXmlString,
				sampleIdsCsv,
				// default developer settings
				mantaNetPlaSettings.Acceptance.PercentageRange,
				dsl.NumDoseReplicates,
				dsl.DoseReplicateDirectionAsString);
			return result;
		}

		static string BuildAssayXml(int layoutWidth, int layoutHeight, string settingsXml)
		{
			string plaSettingsString = GetPlugInPlaSettingsString(settingsXml);

			string result = BuildAssayXml(plaSettingsString, layoutWidth, layoutHeight);

			return result;
		}

		/// <summary>
		/// Keeps only the children of the root MantaNetPlaSettings element and concatenates them;
		/// attributes on the root are dropped.
		/// </summary>
		static string GetPlugInPlaSettingsString(string settingsXml)
		{
			IEnumerable<XElement> list =
from PlaSettings in XDocument.Parse(settingsXml).XPathSelectElements("/MantaNetPlaSettings/*")
select (XElement)PlaSettings;
			StringBuilder result = new StringBuilder();
			foreach (var el in list)
			{
				result.Append(el);
			}

			string plaSettingsString = result.ToString();
			return plaSettingsString;
		}

		static int PlateReadingsToString(List<double[]> plateReadings, out string readings)
		{
			int numPlates = plateReadings.Count;
			readings = "";

			// A single plate is written as one space-separated line with no "Plate 1" header; an
			// empty list gives an empty grid and a count of zero.
			if (numPlates == 1)
			{
				readings = string.Join(" ", plateReadings[0].Select(r => r.ToString(CultureInfo.InvariantCulture)));
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < numPlates; i++)
				{
					// Headers are one-based, e.g. three plates give "Plate 1", "Plate 2", "Plate
					// 3", each followed by its readings line.
					sb.AppendFormat("Plate {0}", i + 1);
					sb.AppendLine();
					sb.AppendLine(string.Join(" ", plateReadings[i].Select(r => r.ToString(CultureInfo.InvariantCulture))));
				}

				readings = sb.ToString();
			}

			return numPlates;
		}


		/// <summary>
		/// Converts the XML report to an HTML report and extracts the chart image link
		/// Moves it to a new temp location and returns the new chart image source
		/// </summary>
		/// <param name="reportXmlPath">The path of the XML report file generated by the plugin.</param>
		/// <returns>New path to the chart source PNG</returns>
		static string BuildReportChartImage(string reportXmlPath)
		{
			string pluginHtmlReportPath = CreateTempFileName(".html");
			// We have to convert to HTML to get the chart image reference, which is in the "short report" section
			XmlToExcel.XmlToExcelManager.Convert(reportXmlPath, pluginHtmlReportPath, XmlToExcel.FileSaveFormat.xlHTMLShortReport);
			string pluginHtmlReportText = File.ReadAllText(pluginHtmlReportPath);
			// The image source is resolved relative to the HTML report's folder; null or empty
			// means no chart, and null is returned.
			string summaryStatsChartSrcPng = ReportXmlToMantaHtml.ExtractChartImageSrc(pluginHtmlReportText);
			if (!string.IsNullOrEmpty(summaryStatsChartSrcPng))
			{
				summaryStatsChartSrcPng = TidyUpTempFiles(pluginHtmlReportPath, summaryStatsChartSrcPng);
			}
			File.Delete(pluginHtmlReportPath);

			return summaryStatsChartSrcPng;
		}

		static string TidyUpTempFiles(string pluginHtmlReportPath, string chartSrcPng)
		{
			string pluginReportFolder = Path.GetDirectoryName(pluginHtmlReportPath);
			chartSrcPng = Path.Combine(pluginReportFolder, chartSrcPng);

			// Need to move the raw schart source PNG file to a location that is permanent.
			// We can't keep our report directory since we are going to delete the XML report file
			string ourSummaryStatsChartSrcPng = CreateTempFileName(".png");
			// The chart is moved before its folder is deleted; Directory.Delete without recursion
			// fails if anything else is left in the folder.
			File.Move(chartSrcPng, ourSummaryStatsChartSrcPng);

			string pluginOutputFolder = Path.GetDirectoryName(chartSrcPng);

			Directory.Delete(pluginOutputFolder);

			chartSrcPng = ourSummaryStatsChartSrcPng;
			return chartSrcPng;
		}

		/// <summary>
		/// Returns an unused temp name with the given extension; the file itself is not created.
		/// </summary>
		static string CreateTempFileName(string extension)
		{
			string tempPath = Path.GetTempFileName();
			File.Delete(tempPath);

			return Path.ChangeExtension(tempPath, extension);
		}

		public static MantaNetPlaSettings.MantaNetPlaSettings DeserializeSettingsXml(string settingsXml)
		{
			object mantaSettingsObj = DeserializeString(settingsXml, typeof(MantaNetPlaSettings.MantaNetPlaSettings));
			return mantaSettingsObj as MantaNetPlaSettings.MantaNetPlaSettings;
		}

		/// <summary>
		/// Generic utility method to allow any object to be deserialized from XML.
		/// </summary>
		public static object DeserializeString(string s, System.Type type)
		{
			// A null or empty string is rejected before the serializer sees it.
			if (string.IsNullOrEmpty(s))
			{
				throw new System.ArgumentException("s");
			}
			using (var reader = new System.IO.StringReader(s))
			{
				var serializer = new System.Xml.Serialization.XmlSerializer(type);
				object obj = serializer.Deserialize(reader);
				if (obj == null)
				{
					throw new System.InvalidProgramException();
				}
				// Redundant with the using block but harmless.
				reader.Close();
				return obj;
			}
		}
	}
}
