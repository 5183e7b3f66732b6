/*
 * Turns plate 0's raw endpoint readings into a Levey-Jennings chart and returns it inside a Report
 * root element, with no processing between reading and charting.
 */
#region

using System.Runtime;
using System.Xml.Linq;
using AssayPlugIns.Analysis;
using AssayPlugIns.Plugins.LeveyJennings;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using IAnalysisPlugIn = NormeRex.PlugIns.Interfaces.IAnalysisPlugIn;
using IAnalysisAdvice = NormeRex.PlugIns.Interfaces.IAnalysisAdvice;

#endregion

namespace AssayPlugIns
{
    /// <summary>
    /// Produces a Levey-Jennings quality-control chart from plate 0's raw endpoint readings, using
    /// a limit argument of 3.
    /// </summary>
    internal class LeveyJennings : AnalysisPlugInBase, IAnalysisPlugIn, IAnalysisAdvice
    {
        protected override XDocument Calculate()
        {
            // The chart builder fills this as an out argument, but it is never read here.
            int[] dataValues;

            // The returned document holds only the chart output, with no per-plate sheets or
            // advice.
            return new XDocument(
                new XElement("Report",
                             LeveyJenningsChart.CreateLeveyJenningsChart(3, "", GetRawDataEndpointForPlate(0, false), out dataValues,
                                                                         "")));
        }
    }
}
