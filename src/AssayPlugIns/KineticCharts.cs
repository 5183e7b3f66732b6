/*
 * Builds an XML report holding one scatter chart per well, using the kinetic readings of the first
 * container in RawDataKinetic. Calculate wraps the charts from CreateKineticChartsForContainer in
 * a Report element. That method picks a Y-axis maximum and hands each well to CreateKineticChart,
 * which adds two linear axes, a defined fit line and a data series from CreateKineticDataSeries.
 * CreateSinglePointChart fills a fixed standard-curve template with one (x, y) point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayPlugIns.Analysis;
using AssayPlugIns.Data;
using AssayPlugIns.ReportElements;

namespace AssayPlugIns
{
    /// <summary>
    /// Report of raw kinetic charts for the first plate only.
    /// </summary>
    internal class KineticCharts : AnalysisPlugInBase
    {
        protected override XDocument Calculate()
        {
            KineticDataForContainer kineticContainer = RawDataKinetic[0];
            // The XElement constructor enumerates the lazy chart sequence, so the charts are built
            // here. Passing true gives every chart its own Y scale.
            return new XDocument(
                new XElement("Report", 
                    CreateKineticChartsForContainer(kineticContainer, RawDataKinetic.XAxisTitle, "Data", true, 0)));
        }

        IEnumerable<XElement> CreateKineticChartsForContainer(KineticDataForContainer kineticContainer, string xAxisTitle, string yAxisTitle, bool relativeCharts, int plateNum)
        {
            double maxY = 0;
            // With relativeCharts each chart scales on its own; maxY stays 0, and 0 leaves the Y
            // axis Max unset.
            if (relativeCharts == false)
            {
                // With a shared scale, every chart's Y axis runs up to the largest MaxY of any
                // well, so wells can be compared by eye. Max throws on an empty container.
                maxY = kineticContainer.Max(d => d.MaxY);
            }

            foreach (KineticDataForPosition dynamicDataForPos in kineticContainer)
            {
                // The title reads, for example, "Position 5" for position 5. The same number also
                // forms the chart Id, "Chart5".
                yield return CreateKineticChart(dynamicDataForPos, xAxisTitle, yAxisTitle, $"Position {dynamicDataForPos.Position}", maxY);
            }
        }

        private XElement CreateKineticChart(KineticDataForPosition position, string xAxisTitle, string yAxisTitle, string chartTitle, double maxY)
        {
            // The Max entry is null when maxY is 0, and XElement skips null content, so no Max
            // attribute is written.
            return new XElement("Chart",
                ReportElementHelpers.NewAttributeId("Chart" + position.Position),
                new XAttribute("Type", "ScatterXY"),
                new XAttribute("Title", chartTitle),
                new XAttribute(ReportElementHelpers.XNamespaceExr + "Width", 8),
                new XElement("Axis", ReportElementHelpers.NewAttributeId("X"), new XAttribute("Type", "Lin"), new XAttribute("Title", xAxisTitle)),
                new XElement("Axis", ReportElementHelpers.NewAttributeId("Y"), new XAttribute("Type", "Lin"), new XAttribute("Title", yAxisTitle),
                                            maxY != 0 ? new XAttribute("Max", maxY) : null),
                new XElement("FitLine", new XAttribute("Type", "Defined")),
                new XElement("Data",
                    CreateKineticDataSeries(position)
                )
            );
        }

        static XElement CreateKineticDataSeries(KineticDataForPosition position)
        {
            // The points come from the well itself, through ToXElementPoints.
            return new XElement("Series",
                new XAttribute(ReportElementHelpers.XNamespaceExr + "Orientation", "Horizontal"),
                new XAttribute("Name", "Data"),
                new XAttribute("Type", "InputPoints"),
                new XElement("Appearance",
                            new XAttribute("MarkerColour", "Blue"),
                            new XAttribute("LineShow", "true"),
                            new XAttribute("LineColour", "Black")),
                position.ToXElementPoints()
            );
        }

        private XElement CreateSinglePointChart(double x, double y)
        {
            // The only braces in the template are the {0} and {1} placeholders, so string.Format
            // fills them without error.
            string xml = @"<Chart 
Id='Chart1' 
Type='ScatterXY' 
Title='Standard Curve'
xmlns:exr='http://www.normerex.com/ReportExcelRender'
exr:Width='8'
>
<Axis Id='X' Type='Lin' Min='0' Title='Concentration (ng/ml)' />
<Axis Id='Y' Type='Lin' Min='0' Title='Abs 450nm' />
<FitLine Type='Defined'  />
<Data>
<Series Name='Standard' Type='InputPoints'>
<Point X='0' Y='0'/>
<Point X='{0}' Y='{1}'/>
</Series>
<Series Name='Linear (Standard Curve)' Type='FitLine'>
<Point X='0' Y='0'/>
<Point X='{0}' Y='{1}'/>
</Series>
</Data>
</Chart>";
            // The placeholders fill both series, so the input point and the fitted line end at the
            // same (x, y).
            xml = string.Format(xml, x, y);

            // The xmlns:exr declaration in the template lets Parse resolve the exr:Width
            // attribute.
            return XElement.Parse(xml);
        }
    }
}
