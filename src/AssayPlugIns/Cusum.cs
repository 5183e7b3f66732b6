/*
 * Builds a one-element report for plate 0: its raw endpoint readings go straight into the CUSUM
 * chart builder, and the builder's output becomes the content of a Report root element.
 */
#region

using System.Runtime;
using System.Xml.Linq;
using AssayPlugIns.Analysis;
using AssayPlugIns.Plugins.CusumChart;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using IAnalysisPlugIn = NormeRex.PlugIns.Interfaces.IAnalysisPlugIn;
using IAnalysisAdvice = NormeRex.PlugIns.Interfaces.IAnalysisAdvice;

#endregion

namespace AssayPlugIns
{
    /// <summary>
    /// Produces a CUSUM quality-control chart from plate 0's raw endpoint readings.
    /// </summary>
    internal class Cusum : AnalysisPlugInBase, IAnalysisPlugIn, IAnalysisAdvice
    {
        protected override XDocument Calculate()
        {
            // The chart builder fills this as an out argument, but Calculate never reads it.
            int[] dataValues;

            return new XDocument(
                new XElement("Report",
                             CusumChart.CreateCusumChart(true, 0.0, 3, "", GetRawDataEndpointForPlate(0, false), out dataValues, "")));
        }
    } //Cusum
}
