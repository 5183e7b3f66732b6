/*
 * Report content that bundles a curve fit object with its equation type and fit method under an
 * id. Those three are fixed at construction; Float, TransformNumber, PlateIndex and ID stay
 * settable.
 */
using NormeRex.CurveFits;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.ReportContents
{
    public class EquationContent : IReportContent
    {
        public EquationType EquationType { get; }

        public FitMethod Equation { get; }

        public CurveFitBase CurveFit { get; }

        public bool? Float { get; set; }

        public EquationContent(string id, CurveFitBase curveFit, EquationType equationType, FitMethod equation)
        {
            ID = id;
            CurveFit = curveFit;
            EquationType = equationType;
            Equation = equation;
        }

        public int TransformNumber { get; set; }
        public int PlateIndex { get; set; }

        public string ID { get; set; }
    }
}
