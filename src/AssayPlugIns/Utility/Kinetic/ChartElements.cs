/*
 * Builds chart markup for kinetic data as XElement trees. CreateKineticChart produces a ScatterXY
 * chart with linear X and Y axes. Its Data element holds the position's measured points from
 * CreateKineticDataSeries, followed by any caller-supplied series such as two-point lines from
 * CreateTwoPointLineSeries. The CreateTwoPointLineSeries overloads all end in the coordinate
 * version, which draws a coloured line between two points.
 */
using AssayPlugIns.ReportElements;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using AssayPlugIns.Data;

namespace AssayPlugIns.Utility.Kinetic
{
  class ChartElements
  {
    /// <summary>
    /// The chart id is "Chart" followed by the position, so each position's chart gets its own id.
    /// The Y axis starts at 0, and a maxY of 0 omits the Max attribute.
    /// </summary>
    public static XElement CreateKineticChart(KineticDataForPosition position, IEnumerable<XElement> additionalDataElements, String xAxisTitle, String yAxisTitle, String chartTitle, double maxY)
    {
      return new XElement("Chart",
                          ReportElementHelpers.NewAttributeId("Chart" + position.Position), 
                          new XAttribute("Type", "ScatterXY"),
                          new XAttribute("Title", chartTitle),
                          new XAttribute(ReportElementHelpers.XNamespaceExr + "RowSpacingAfter", "0"),
                          new XAttribute(ReportElementHelpers.XNamespaceExr + "Width", 16),
                          new XElement("Axis", ReportElementHelpers.NewAttributeId("X"),     new XAttribute("Type", "Lin"), new XAttribute("Title", xAxisTitle)),
                          new XElement("Axis", ReportElementHelpers.NewAttributeId("Y"),     new XAttribute("Type", "Lin"), new XAttribute("Title", yAxisTitle), new XAttribute("Min", "0"), maxY != 0 ? new XAttribute("Max", maxY) : null),
                          new XElement("FitLine", new XAttribute("Type", "Defined")), //ensure that axes cover all of the visible data
                          new XElement("Data", 
                                       CreateKineticDataSeries(position), 
                                       additionalDataElements
                          )
      );
    }

    /// <summary>
    /// Unpacks the line's two endpoints into the coordinate overload.
    /// </summary>
    public static XElement CreateTwoPointLineSeries(ChartLine chartLine, string name, string colour)
    {
      return CreateTwoPointLineSeries(chartLine.X1, chartLine.Y1, chartLine.X2, chartLine.Y2, name, colour);      
    }
    /// <summary>
    /// Passes chartLineInfo itself as the line and takes the name and colour from its own
    /// properties.
    /// </summary>
    public static XElement CreateTwoPointLineSeries(ChartLineInfo chartLineInfo)
    {
      return CreateTwoPointLineSeries(chartLineInfo, chartLineInfo.Name, chartLineInfo.Colour);
    }

    /// <summary>
    /// A series of exactly two points joined by a line in the given colour, with markers turned
    /// off. The colour string is written as given.
    /// </summary>
    public static XElement CreateTwoPointLineSeries(double x1, double y1, double x2, double y2, string name, string colour)
    {
      return new XElement("Series",
                          new XAttribute(ReportElementHelpers.XNamespaceExr + "Orientation", "Horizontal"),
                          new XAttribute("Name", name),
                          new XAttribute("Type", "General"),
                          new XElement("Appearance",
                                       new XAttribute("LineShow", "true"),
                                       new XAttribute("LineColour", colour),
                                       new XAttribute("Marker", "None")),
                          new XElement("Point", new XAttribute("X", x1), new XAttribute("Y", y1)),
                          new XElement("Point", new XAttribute("X", x2), new XAttribute("Y", y2))
      );
    }


    /// <summary>
    /// A series named Data built from the points returned by ToXElementPoints, drawn as blue
    /// markers joined by a black line.
    /// </summary>
    public static XElement CreateKineticDataSeries(KineticDataForPosition position)
    {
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



  }
}
