/*
 * Builds a curve-fit report in two stages: it writes an XML description of the report to disk,
 * then passes that file to a converter that renders the output format. Build works out the format
 * from the fit parameters. CreateReportXml saves the XDocument that CreateReportXDocument
 * assembles from the branding, chart, result-table and customer-info elements, and only then is
 * the converter called, so the XML must already be on disk. The element builders read the fit, its
 * data and the axis settings from FitParams and share the namespaces declared on the class.
 * Optional children are passed as null, which LINQ to XML skips, so a missing section is left out
 * rather than written empty.
 */
using System;
using System.IO;
using System.Linq;
using CurveFits.Utility;
using NormeRex.ReportXmlConversion;
using Extreme.Mathematics;
using System.Collections.Generic;
using System.Xml.Linq;

namespace CurveFits.Reporting
{
    /// <summary>
    /// All members are static and hold no per-report state, so each call depends only on its
    /// arguments and the current clock.
    /// </summary>
    public class MyCurveFitReportBuilder
    {
        /// <summary>
        /// Attribute namespaces that scope a setting to one renderer: Slr carries the slides
        /// template, and Exr carries layout and protection hints such as Float, AutoFit, RowHeight
        /// and Hidden.
        /// </summary>
        private static readonly XNamespace Exr = "http://www.normerex.com/ReportExcelRender";
        private static readonly XNamespace Slr = "http://www.normerex.com/ReportSlidesRender";
        private static readonly XNamespace Wor = "http://www.normerex.com/ReportWordRender";

        /// <summary>
        /// The intermediate path swaps the extension, so "fit.xlsx" becomes "fit.report.xml" in the
        /// same folder, and any file already there is overwritten by the save. The delete runs only
        /// after Convert returns, so the XML stays on disk if conversion throws or if
        /// deleteReportXml is false.
        /// </summary>
        public static void Build(string fileName, FitParams fitParams, string reportsTemplatesFolder, ReportOptions reportOptions, bool deleteReportXml = false)
        {
            var intermediateXmlPath = Path.ChangeExtension(fileName, "report.xml");
            var fileSaveFormat = fitParams.FileSaveFormat();
            var fixedWidthExport = fileSaveFormat == FileSaveFormat.FixedWidthTextNormeRexPlateLayoutPropertiesFile;
            CreateReportXml(intermediateXmlPath, fitParams, fixedWidthExport, reportsTemplatesFolder, reportOptions, fileSaveFormat);
            XmlConverter.Convert(intermediateXmlPath, fileName, fileSaveFormat);
            if (deleteReportXml)
            {
                File.Delete(intermediateXmlPath);
            }
        }

        private static void CreateReportXml(string reportXmlFilePath, FitParams fitParams, bool fixedWidthExport, string reportsTemplatesFolder, ReportOptions reportOptions, FileSaveFormat fileSaveFormat)
        {
            var doc = CreateReportXDocument(fitParams, fixedWidthExport, reportsTemplatesFolder, reportOptions, fileSaveFormat);
            doc.Save(reportXmlFilePath);
        }

        /// <summary>
        /// The template check runs for every format, not just Pptx: if the file is missing, the
        /// report holds only a text element naming the missing path, with no chart or tables.
        /// </summary>
        private static XDocument CreateReportXDocument(FitParams fitParams, bool fixedWidthExport, string reportsTemplatesFolder, ReportOptions reportOptions, FileSaveFormat fileSaveFormat)
        {
            var pptTemplatePath = Path.Combine(reportsTemplatesFolder, "MyCurveFit.pptx");
            if (!File.Exists(pptTemplatePath))
            {
                return new XDocument(
                    new XElement("Report",
                        new XElement("Text", "Template not found at: " + pptTemplatePath, new XAttribute("Id", "Text"))));
            }
            
            // Only slides output is rounded to six significant figures; the other formats keep the
            // full default double text.
            var roundFitResults = fileSaveFormat == FileSaveFormat.Pptx;

            // Child order is branding, chart, results, then customer info. CreateResults returns a
            // sequence that XElement flattens into separate children, and a null customer info or
            // a null attribute is dropped.
            return new XDocument(
                new XElement("Report",
                    reportOptions.ProtectReport ? new XAttribute(Exr + "Protect", "Objects") : null,
                    reportOptions.ProtectReport ? new XAttribute(Exr + "ProtectionPassword", "PROTECTION_PASSWORD_PLACEHOLDER") : null,
                    fileSaveFormat == FileSaveFormat.Pptx ? new XAttribute(Slr + "SlidesTemplate", pptTemplatePath) : null,
                    CreateBranding(),
                    CreateChart(fitParams),
                    CreateResults(fitParams, fixedWidthExport, roundFitResults),
                    CreateCustomerInfo(reportOptions, fileSaveFormat)
                    ));
        }

        /// <summary>
        /// With a user name, the text is "Created for &lt;name&gt; on &lt;date&gt;" for every
        /// format. Without one, the two spreadsheet formats get the protected message, Pptx gets
        /// only the date, and any other format leaves customerInfo null. In that case, or when the
        /// protected message is itself null, no element is emitted.
        /// </summary>
        private static XElement CreateCustomerInfo(ReportOptions reportOptions, FileSaveFormat fileSaveFormat)
        {
            string customerInfo = null;
            if (string.IsNullOrEmpty(reportOptions.UserName))
            {
                switch (fileSaveFormat)
                {
                    case FileSaveFormat.NormeRexExcelBiaevFile:
                    case FileSaveFormat.Xls:
                        customerInfo = reportOptions.ProtectedMessageExcel;
                        break;

                    case FileSaveFormat.Pptx:
                        customerInfo = DateNow;
                        break;
                }
            }
            else
            {
                customerInfo = string.Format("Created for {0} on {1}", reportOptions.UserName, DateNow);
            }

            if (customerInfo == null)
            {
                return null;
            }
            
            var customerInfoTextElement = new XElement("Text",
                new XAttribute("Id", "CustomerInfo"),
                reportOptions.ProtectReport ? new XAttribute("Italics", "true") : null,
                new XAttribute("Bold", "true"),
                customerInfo);

            return customerInfoTextElement;
        }

        /// <summary>
        /// Uses local time and the current culture's month name: day without a leading zero, full
        /// month name, four-digit year.
        /// </summary>
        private static string DateNow
        {
            get { return DateTime.Now.ToString("d MMMM yyyy"); }
        }

        private static XElement CreateWatermark()
        {
            return new XElement("Watermark",
                new XAttribute("Id", "Watermark"),
                new XAttribute("Text", "Created by www.product.example - online curve fitting!"),
                new XAttribute("Transparency", 0.96));
        }

        /// <summary>
        /// The logo is loaded by name from an embedded manifest resource and marked as locked.
        /// </summary>
        private static XElement CreateBranding()
        {
            return new XElement("Image",
                new XAttribute("Id", "MyCurveFitInfo"),
                new XAttribute("ManifestResourceStream", "CurveFits.MyCurveFitLogo.png"),
                new XAttribute("Link", "http://www.product.example"),
                new XAttribute("Lock", "true"));
        }

        /// <summary>
        /// This is a lazy iterator, so it runs only when the enclosing XElement consumes it. It
        /// yields the equation text only for UserDefined fits, and the parameter and goodness
        /// tables only when their sources are non-null. The data table is always yielded.
        /// </summary>
        private static IEnumerable<XElement> CreateResults(FitParams fitParams, bool fixedWidthExport = false, bool roundFitResults = false)
        {
            if (fitParams.Fit is UserDefined)
            {
                yield return ReportElementHelpers.NewTextElement("Text1", string.Format("y = {0}", ((UserDefined)fitParams.Fit).Equation));
            }
            if (fitParams.Fit.FitParameters != null)
            {
                yield return new XElement("GroupTable",
                    new XAttribute("Id", "FitParams"),
                    RowsForFitParameters(fitParams, roundFitResults));
            }
            if (fitParams.Fit.GoodnessMeasures != null)
            {
                yield return new XElement("GroupTable",
                    new XAttribute("Id", "GoodnessMeasures"),
                    new XAttribute(Exr + "Float", "true"),
                    RowsForGoodnessMeasures(fitParams, roundFitResults));
            }

            var rowHeight = DetermineRowHeightFromTitles(fitParams);

            // For fixed-width export, the header gets a fixed row height sized from the titles;
            // otherwise each column is marked for auto-fit instead.
            yield return new XElement("GroupTable",
                new XAttribute("Id", "Data"), 
                new XAttribute(Exr + "Float", "true"),
                new XElement("Header",
                    fixedWidthExport ? new XAttribute(Exr + "RowHeight", DetermineRowHeightFromTitles(fitParams)) : null,
                    new XElement("Col", fitParams.XAxisTitle, fixedWidthExport ? null : new XAttribute(Exr + "AutoFit", "true")),
                    new XElement("Col", fitParams.YAxisTitle, fixedWidthExport ? null : new XAttribute(Exr + "AutoFit", "true"))),
                    RowsForPoints(fitParams));
        }

        /// <summary>
        /// Adds one 15-unit line per 8 characters of the longer axis title. For example, a
        /// 20-character title gives 15 * (1 + 20/8) = 15 * 3 = 45, titles of 9 to 15 characters
        /// give 30, and titles of 8 or fewer characters stay at 15. Both titles must be non-null,
        /// or Length throws.
        /// </summary>
        private static int DetermineRowHeightFromTitles(FitParams fitParams)
        {
            var rowHeight = 15;

            var longestTitleLength = Math.Max(fitParams.XAxisTitle.Length, fitParams.YAxisTitle.Length);
            if (longestTitleLength > 8)
            {
                rowHeight = rowHeight * (1 + (longestTitleLength/8));
            }

            return rowHeight;
        }

        /// <summary>
        /// Uses the raw calibration pairs rather than the transformed data. Each double is written
        /// as element content, which LINQ to XML formats with XmlConvert, not the current culture.
        /// </summary>
        private static IEnumerable<XElement> RowsForPoints(FitParams fitParams)
        {
            foreach (var point in fitParams.Fit.DataCalibration.XY)
            {
                yield return new XElement("Row",
                    new XElement("Col", point.Item1),
                    new XElement("Col", point.Item2));
            }           
        }

        /// <summary>
        /// Yields a header row first, then one row per parameter with its name, value and error,
        /// each passed through RoundResult.
        /// </summary>
        private static IEnumerable<XElement> RowsForFitParameters(FitParams fitParams, bool roundFitResults)
        {
            if (fitParams.Fit.FitParameters == null)
            {
                yield break;
            }
            yield return new XElement("Header",
                new XElement("Col", "Coeff."),
                new XElement("Col", "Value"),
                new XElement("Col", "± Error"));
            foreach (var par in fitParams.Fit.FitParameters)
            {
                yield return new XElement("Row",
                        new XElement("Col", par.Parameter),
                        new XElement("Col", RoundResult(roundFitResults, par.Value)),
                        new XElement("Col", RoundResult(roundFitResults, par.ErrorValue)));
            }
        }

        /// <summary>
        /// Without rounding, the value uses double.ToString, which follows the current culture.
        /// With rounding, it delegates to SignificantFiguresOrInteger with 6 as the figure count.
        /// </summary>
        private static string RoundResult(bool round, double value)
        {
            return !round ? value.ToString() : CurveFits.Utility.NumberFormatting.SignificantFiguresOrInteger(value, 6);
        }

        /// <summary>
        /// Same layout as the parameter table, with only a measure name and a value; the name comes
        /// from GoodnessMeasure.TypeToString.
        /// </summary>
        private static IEnumerable<XElement> RowsForGoodnessMeasures(FitParams fitParams, bool roundFitResults)
        {
            if (fitParams.Fit.GoodnessMeasures == null)
            {
                yield break;
            }
            yield return new XElement("Header",
                new XElement("Col", "Measure"),
                new XElement("Col", "Value"));
            foreach (var gm in fitParams.Fit.GoodnessMeasures)
            {
                yield return new XElement("Row",
                    new XElement("Col", CurveFits.Data.GoodnessMeasure.TypeToString(gm.Type)),
                    new XElement("Col", RoundResult(roundFitResults, gm.Value)));
            }
        }

        /// <summary>
        /// Draws the fitted line and the calibration points as two series of one scatter chart. The
        /// calibrator series is hidden for the spreadsheet renderer, and the fit's DisplayName
        /// serves as both the chart title and the series name.
        /// </summary>
        private static XElement CreateChart(FitParams fitParams)
        {
            var fitLine = fitParams.ToFitLineDataPointsTuple();
            var fitLineElements = ToPointElements(fitLine);
            var calibratorElements = ToPointElements(fitParams.Fit.DataCalibration.XY);
            // Point-to-point fits are drawn as straight segments between points; every other fit
            // type is drawn as "Defined".
            var isPointToPoint = fitParams.Fit is PointToPoint;

            // Both queries are deferred, so they are evaluated only when logYAxisMinMax is true.
            // Min and Max then each enumerate them again. Only positive values are kept because a
            // log axis cannot show zero or negatives, so that case requires at least one positive
            // Y value in the fit line or the transformed data.
            var allYValues = fitLine.Select(p => p.Item2).Concat(fitParams.Fit.DataTransformed.Y);
            var positiveYValues = allYValues.Where(y => y > 0);

            // Explicit Y limits are written only for the spreadsheet format with a log Y axis.
            // Other formats omit Min and Max and leave the Y range to the renderer.
            var logYAxisMinMax = fitParams.FileSaveFormat() == FileSaveFormat.NormeRexExcelBiaevFile && fitParams.IsYAxisLog;

            // The X limits are always written from MinX and MaxX, formatted with the current
            // culture's ToString.
            return new XElement("Chart",
                ReportElementHelpers.NewAttributeId("Chart"),
                new XAttribute(ReportElementHelpers.XNamespaceExr + "Width", "9"),
                new XAttribute("Type", "ScatterXY"),
                new XAttribute("Title", fitParams.Fit.DisplayName),
                new XAttribute(Exr + "RowSpacingBefore", 2),
                new XAttribute("LegendPosition", "Bottom"),
                new XElement("Axis",
                    ReportElementHelpers.NewAttributeId("X"),
                    new XAttribute("Type", fitParams.IsXAxisLog ? "Log" : "Lin"),
                    new XAttribute("Title", fitParams.XAxisTitle),
                    new XAttribute("Min", fitParams.MinX.ToString()),
                    new XAttribute("Max", fitParams.MaxX.ToString())),
                 new XElement("Axis",
                    ReportElementHelpers.NewAttributeId("Y"),
                    new XAttribute("Type", fitParams.IsYAxisLog ? "Log" : "Lin"),
                    new XAttribute("Title", fitParams.YAxisTitle),
                    logYAxisMinMax ? new XAttribute("Min", positiveYValues.Min().ToString()) : null,
                    logYAxisMinMax ? new XAttribute("Max", positiveYValues.Max().ToString()) : null),
                new XElement("FitLine", new XAttribute("Type", isPointToPoint ? "LinearSegments" : "Defined")),
                new XElement("Data",
                    new XElement("Series",
                        new XAttribute("Name", fitParams.Fit.DisplayName),
                        new XAttribute("Type", "FitLine"),
                        fitLineElements
                        ),
                    new XElement("Series",
                        new XAttribute("Name", "Calibrator"),
                        new XAttribute("Type", "InputPoints"),
                        new XAttribute(Exr + "Hidden", "true"),
                        calibratorElements
                        )));
        }

        /// <summary>
        /// The projection is lazy: point elements are built when the Series element consumes the
        /// sequence, and the X and Y attributes are formatted through XmlConvert.
        /// </summary>
        private static IEnumerable<XElement> ToPointElements(IEnumerable<Tuple<double,double>> fitLinePoints)
        {
            return fitLinePoints.Select(p => new XElement("Point", new XAttribute("X", p.Item1), new XAttribute("Y", p.Item2)));
        }

        private static XElement CreateFitName(FitParams fitParams)
        {
            return ReportElementHelpers.NewTextElement("Text1", fitParams.Fit.DisplayName);
        }
    }       
}
