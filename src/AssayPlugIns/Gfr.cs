/*
 * Computes GFR by the slope method and returns the result as an XML report. Calculate reads
 * numbered plug-in parameters and parses the raw counter text through CpmData. It then
 * background-corrects the blood-sample counts, normalizes them to percent of the peak, and fits a
 * straight line to their natural log against minutes since injection. Absolute and
 * surface-area-normalized GFR are derived from that fit. The helper methods turn the sample
 * points, fitted line, raw counts and input parameters into one chart and a series of tables under
 * a single Report root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayPlugIns.Analysis;
using AssayPlugIns.Plugins.Gfr;
using AssayPlugIns.ReportElements;
using AssayPlugIns.Utility;
using AssayRun;
using NormeRex.PlugIns.Interfaces;

namespace AssayPlugIns
{
    internal class Gfr : AnalysisPlugInBase,IAnalysisPlugIn, IAnalysisAdvice
    {
        /// <summary>
        /// Parameters are read by fixed index, so 1 to 11 must match the plug-in's parameter order;
        /// index 6 is a table, and only its first cell is used as the injection time.
        /// </summary>
        protected override XDocument Calculate()
        {
            //
            // Manta2 GFR Analysis calculates GFR using Slope Method for EDTA urography and scintigraphy.
            // This calculation method may also be used for assessment of GFR by other methods so long as data is in the same format.
            //

            // Retrieve all parameters
            GfrParameters p = new GfrParameters
            {
                Height = GetParamDataAsDouble(1), // height, cm
                Weight = GetParamDataAsDouble(2), // weight, kg
                Age = GetParamDataAsDouble(3), // age, years

                SyringePlusInjection = GetParamDataAsDouble(4), // syringe + injection, g
                EmptySyringeAfterInjection = GetParamDataAsDouble(5), // empty syringe after injection, g
                TimeInjection = TimeHelpers.String24HourTimeToTimeSpan(GetTableDataAsString(6)[0]), // Time of Injection (24 hr), as TimeSpan

                VolumePlasma = GetParamDataAsDouble(7), // volume of plasma samples, ml

                SyringePlusStandardAliquot = GetParamDataAsDouble(8), // syringe + standard aliquot, g
                EmptySyringe = GetParamDataAsDouble(9), // empty syringe
                VolumeDilution = GetParamDataAsDouble(10), // final volume of dilution, ml
                VolumeStandardSample = GetParamDataAsDouble(11), // volume of standard sample, ml    
            };


            // Weights
            double weightInjection = p.SyringePlusInjection - p.EmptySyringeAfterInjection;
            // Both weights are before-minus-after masses. A zero standard aliquot weight makes
            // plasmactiv infinite, and counts.Max() below throws InvalidOperationException if no
            // blood samples were parsed.
            double weightStandardAliquot = p.SyringePlusStandardAliquot - p.EmptySyringe;

            // Parse from raw capture file, change into CPM
            var cpmData = CpmData.CreateFromText(p.TimeInjection, AssayRunDetails.Assay.UserData.RawData.Contents.Value);

            // Blood samples, subtact back ground from all
            var counts = from x in cpmData.BloodSamples select x.Cpm - cpmData.BackgroundCpm;        // subtract background

            // Subtraction background correction, find maximum value
            double maximumBkgSubt = counts.Max();

            // Normalise to the maximum. Times 100 for percentage.
            var plasmaCounts = counts.Select(x => x * 100 / maximumBkgSubt); // select y value = count [injected] / (max(count [injected])/100)

            // Standard
            var standardCpm = (cpmData.StandardCpm - cpmData.BackgroundCpm) * p.VolumePlasma / p.VolumeStandardSample;

            // A
            var plasmactiv = weightInjection * standardCpm * p.VolumeDilution / weightStandardAliquot;

            // Fit: Y = m*x + c
            // x = minutes after injection, y = Log of pllasma count rate as % 
            var xvals = cpmData.BloodSamples.Select(x => (double)(x.TimeSinceInjection.TotalMinutes)).ToArray();
            // The peak sample maps to ln 100 ≈ 4.605; a corrected count of zero gives negative
            // infinity and a negative one gives NaN, and both go into the regression. xvals and
            // yvals come from BloodSamples in the same order, so index i pairs each sample's time
            // with its own count.
            var yvals = plasmaCounts.Select(y => Math.Log(y)).ToArray();

            var mf = new MantaFit(xvals, yvals);
            // The line is ln(percent) = m·minutes + c, so m is the per-minute rate constant
            // (negative for a falling curve) and exp(c) is the percentage extrapolated back to
            // injection time.
            bool result = mf.LinearRegression();        // calculate linear regression for x, y values

            // Intercept
            double m = mf.GetCoeffValByName("m");       // slope
            double c = mf.GetCoeffValByName("c");       // ordinate
            double r2 = mf.GetR2();                     // for plot
            double r = mf.GetR();                       // for plot


            // Slope constant
            double yy = Math.Exp(m);

            double Y1 = Math.Exp(c); // percentage

            // Y1 is rescaled from percent of peak back to background-corrected CPM; for example, a
            // peak of 2000 CPM and Y1 = 150 give x1 = 3000.
            double x1 = maximumBkgSubt * (Y1 / 100.0);

            double exam = plasmactiv / x1;

            // Body surface area, Haycock formula
            double BSA = CalculateBodySurfaceAreaHaycock(p.Weight, p.Height);

            // Absolute GFR in ml/min before proper surface area correction
            double x2 = plasmactiv * (Math.Abs(Math.Log(yy))) / x1;
            // corrected is not used in the results; the reported values come from absoluteGfr and normalizedGfr.
            double corrected = 1.73 * x2 / BSA;
            // x2 is plasmactiv divided by the area under the fitted exponential, x1 / |m|;
            // Math.Log(yy) is just m again. The quadratic then reduces it, so x2 = 100 gives
            // 100.04 − 14.59 = 85.45 ml/min.
            double absoluteGfr = 1.0004 * x2 - 0.001459 * Math.Pow(x2, 2);

            // Continuing the example, a BSA of 1.825 m² gives 1.73 × 85.45 / 1.825 ≈ 81.0.
            double normalizedGfr = 1.73 * absoluteGfr / BSA;        // corrected by surface area

            // Values are preformatted strings in display order; the half-time is ln 0.5 / −|m| =
            // ln 2 / |m|, so m = −0.01 gives 69.3 minutes.
            var results = new List<Tuple<string ,string>>
            {
                new Tuple<string,string> (@"Absolute GFR (ml/min)", NumberFormattingHelpers.DecimalPlaces(absoluteGfr,1)),
                new Tuple<string,string> (@"Normalized GFR (ml/min/1.73m²)", NumberFormattingHelpers.DecimalPlaces(normalizedGfr,1)),

                new Tuple<string,string> (@"Intercept (%)", NumberFormattingHelpers.DecimalPlaces(Y1,1)),
                new Tuple<string,string> (@"Slope half-time (mins)", NumberFormattingHelpers.DecimalPlaces((Math.Log(0.5))/-Math.Abs(Math.Log(yy)),1)),
                new Tuple<string,string> (@"Slope constant",NumberFormattingHelpers.SignificantFigures(Math.Abs(Math.Log(yy)),5)),

                new Tuple <string,string> (@"R²", NumberFormattingHelpers.SignificantFigures (r2,4)),
                };


            //
            // generate report
            //
            var fitChartMinX = 0;
            // The regression line is drawn from two points only, at time zero and at the latest
            // sample; the fit's value there is a log, so Math.Exp brings it back to percent to
            // match the plotted points.
            var fitChartMinY = Math.Exp(mf.CalculateYIgnorePolationCode(fitChartMinX));
            var fitChartMaxX = xvals.Max();
            var fitChartMaxY = Math.Exp(mf.CalculateYIgnorePolationCode(fitChartMaxX));

            // The XElement constructor enumerates the lazy sequences here, so exceptions from
            // ToDataPointElements or the table builders surface at this call.
            return new XDocument(new XElement(@"Report",
                CreateFitChart(xvals, plasmaCounts.ToArray(), fitChartMinX, fitChartMinY, fitChartMaxX, fitChartMaxY),
                CreateRawDataTable(cpmData,true),
                CreateResultTables(results, p)
                )
                );
        }

        /// <summary>
        /// Yields the Results, Standard, Patient Data and Patient Dose tables lazily in this fixed
        /// order; each flag is passed unchanged to TableHelpers.
        /// </summary>
        private IEnumerable<XElement> CreateResultTables(List<Tuple<string, string>> results, GfrParameters p)
        {
            yield return AssayPlugIns.ReportElements.TableHelpers.CreateTwoColumnTableWithHeader("Results", results, false);
            yield return AssayPlugIns.ReportElements.TableHelpers.CreateTwoColumnTableWithHeader("Standard", CreateStandardList(p), true);
            yield return AssayPlugIns.ReportElements.TableHelpers.CreateTwoColumnTableWithHeader("Patient Data", CreatePatientList(p), false);
            yield return AssayPlugIns.ReportElements.TableHelpers.CreateTwoColumnTableWithHeader("Patient Dose", CreatePatientDoseList(p), true);
        }

        /// <summary>
        /// Inputs are shown as entered, using double.ToString with the current culture and no
        /// rounding, unlike the computed results.
        /// </summary>
        private static List<Tuple<string, string>> CreateStandardList(GfrParameters p)
        {
            return new List<Tuple<string, string>>
            {
                new Tuple<string, string>("Syringe + Standard Aliquot (g)", p.SyringePlusStandardAliquot.ToString()),
                new Tuple<string, string>("Empty Syringe (g)", p.EmptySyringe.ToString()),
                new Tuple<string, string>("Volume of Dilution (mL)", p.VolumeDilution.ToString()),
                new Tuple<string, string>("Volume of Standard Sample (mL)", p.VolumeStandardSample.ToString()),

            };
        }

        private static List<Tuple<string, string>> CreatePatientDoseList(GfrParameters p)
        {
            return new List<Tuple<string, string>>
            {
                new Tuple<string, string>("Syringe + Injection (g)", p.SyringePlusInjection.ToString()),
                new Tuple<string, string>("Empty Syringe after Injection (g)", p.EmptySyringeAfterInjection.ToString()),

                new Tuple<string, string>("Time of Injection (24 hr)", TimeHelpers.ToStringHHMM(p.TimeInjection)),
                new Tuple<string, string>("Volume of plasma samples (mL)", p.VolumePlasma.ToString()),
            };
        }

        /// <summary>
        /// Height and weight here are also the inputs to the body surface area.
        /// </summary>
        private static List<Tuple<string, string>> CreatePatientList(GfrParameters p)
        {
            return new List<Tuple<string, string>>
            {
                new Tuple<string,string>("Age (years)", p.Age.ToString()),
                new Tuple<string,string>("Height (cm)", p.Height.ToString()),
                new Tuple<string,string>("Weight (kg)", p.Weight.ToString()),
            };
        }
        /// <summary>
        /// Rows are Blank, then Standard (both with "-" for time), then one Sample row per blood
        /// sample in parsed order; the CPM values are raw, before background subtraction, rounded
        /// to whole numbers.
        /// </summary>
        private XElement CreateRawDataTable(CpmData cpmData,bool @float)
        {
            var data = new List<List<string>> {
                new List<string> { "Blank", "-" , NumberFormattingHelpers.DecimalPlaces(cpmData.BackgroundCpm, 0)  },
                new List<string> { "Standard", "-" , NumberFormattingHelpers.DecimalPlaces(cpmData.StandardCpm, 0)}
            };
            var result = from x in cpmData.BloodSamples
                         select new List<string> { "Sample", TimeHelpers.ToStringHHMM(x.TimeSinceInjection), NumberFormattingHelpers.DecimalPlaces(x.Cpm, 0) };

            data.AddRange(result);

            var column = new List<string> { "Sample", "Time\n(elapsed since injection)", "CPM" };

            return global::AssayPlugIns.ReportElements.TableHelpers.CreateTableWithHeader
                (data, column, @float);
        }
        /// <summary>
        /// Weight is in kg and height in cm; 70 kg and 170 cm give 9.823 × 7.658 × 0.024265 ≈ 1.825
        /// m². A zero input gives zero, and the later division by BSA then yields infinity.
        /// </summary>
        private static double CalculateBodySurfaceAreaHaycock(double weight, double height)
        {
            return Math.Pow(weight, 0.5378) * Math.Pow(height, 0.3964) * 0.024265;
        }
        /// <summary>
        /// Holds two series: a two-point "Linear Regression" line from (lineX1, lineY1) to (lineX2,
        /// lineY2), and the sample points, whose series carries Hidden="true".
        /// </summary>
        public static XElement CreateFitChart(double[] x, double[] y, double lineX1, double lineY1, double lineX2, double lineY2)
        {
            var dataPoints = ToDataPointElements(x, y);

            return new XElement(@"Chart",
              ReportElementHelpers.NewAttributeId("Chart1"),
              new XAttribute(@"Type", "ScatterXY"),
              new XAttribute(@"Title", "Plasma Curve"),
              new XAttribute(ReportElementHelpers.XNamespaceExr + "Width", "5"),
              new XAttribute(@"LegendPosition", "Top"),

             FitChart.NewXElementAxis("X", false, "Time (minutes)"),
             FitChart.NewXElementAxis ("Y", true, "Normalized Plasma Count Rate (%)"),
              new XElement(@"FitLine", new XAttribute(@"Type", "Defined")),
               new XElement(@"Data",
              new XElement(@"Series",
                  new XAttribute(@"Name", "Linear Regression"),
                  new XAttribute(@"Type", "FitLine"),
                  ReportXmlBuilder.CreateDataPointElement(lineX1, lineY1),
                  ReportXmlBuilder.CreateDataPointElement(lineX2, lineY2)
                  ),
              new XElement(@"Series",
                  new XAttribute(@"Name", "Sample"),
                  new XAttribute(@"Type", "InputPoints"),
                  new XAttribute(ReportElementHelpers.XNamespaceExr + "Hidden", "true"),
                  dataPoints
              )));
        }
        /// <summary>
        /// Because this is an iterator, the length check runs only when the sequence is first
        /// enumerated, not when the method is called.
        /// </summary>
        private static IEnumerable<XElement> ToDataPointElements(double[] x, double[] y)
        {
            if (x.Length != y.Length)
                throw new ArgumentException();

            for (int i = 0; i < x.Length; i++)
            {
                yield return ReportXmlBuilder.CreateDataPointElement(x[i], y[i]);
            }
        }
    }
}
