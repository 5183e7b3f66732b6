using System;
using System.Collections.Generic;

namespace AssayPlugIns.ReportElements.Chart
{
    /// <summary>
    /// Chart helpers of the report elements, for MantaFitPlugInBase's point-on-curve series (the one caller):
    /// the colour names the Excel report writes (AnalysisPlugInBase.ConvertHtmlColourStringToColourName's names, taken
    /// back to the layout's HTML colours, and the plain names the fit chart uses) as the HTML colours of the analysis control.
    /// </summary>
    public static class ChartHelpers
    {
        public static readonly Dictionary<string, string> ColourInExcelToHtml = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Cyan", "#7DFFFF" },
            { "Yellow", "#FEFCCF" },
            { "Orange", "#FFD080" },
            { "Magenta", "#FF80FF" },
            { "Gray", "#E1E1E1" },
            { "Black", "#000000" },
            { "White", "#FFFFFF" },
            { "Red", "#FF0000" },
            { "Pink", "#FFC0CB" },
            { "Green", "#008000" },
            { "Blue", "#0000FF" },
        };
    }
}
