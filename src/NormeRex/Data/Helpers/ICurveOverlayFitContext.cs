/*
 * Supplies curve-overlay fitting with supported transforms by int index, the curve fit folder and
 * the report's overlays.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Helpers {
    public interface ICurveOverlayFitContext {

        Dictionary<int, string> GetCurveOverlaySupportedTransformsUIndexes();
        string CurveFitFolder { get; }
        IEnumerable<MatrixTransformAnalysisReportCurveOverlay> CurveOverlays { get; }
    }
}
