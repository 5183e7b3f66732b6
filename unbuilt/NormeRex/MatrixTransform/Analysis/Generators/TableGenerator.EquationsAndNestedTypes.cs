/*
 * Holds the static lookup tables and small nested data holders used by TableGenerator when it
 * builds report tables and curve charts. The three dictionaries map a FitMethod to a MathML
 * equation template paired with a comma-separated list of coefficient names, given in the
 * template's placeholder order. Equations holds the forward form y = f(x),
 * ComplexEquationsWithValue holds placeholder forms for the Michaelis–Menten family, and
 * EquationsInversed holds x = f(y) for three methods. The helper me turns a curve-table position
 * into a number using the instance's _layout dimensions. The nested classes carry chart bounds and
 * series for one curve overlay, per-position kinetic points and finished table rows.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;
using System.Xml.Serialization;
using NormeRex.CurveFits.Data.CurveFitData;
using NormeRex.CurveFits.Input;
using NormeRex.CurveFits.Statistics;
using NormeRex.Data;
using NormeRex.Data.DataRepository;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Platemap;
using NormeRex.Data.Platemap.Fields;
using NormeRex.Data.Pmc;
using NormeRex.Data.Scheme;
using NormeRex.Data.Scheme.DataTags;
using NormeRex.Data.Scheme.SchemeDataTypes;
using NormeRex.Data.Scheme.SchemeTypes;
using NormeRex.Data.Scheme.Tokens;
using NormeRex.Data.Shared;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Plugins.ReportChart;
using NormeRex.MatrixTransform.Analysis.PlugIns;
using NormeRex.MatrixTransform.Analysis.ProcessorData;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using NormeRex.MatrixTransform.Analysis.ReportContents.SampleContent;
using NormeRex.MatrixTransform.Analysis.Transforms.StandardCurveFit;
using NormeRex.MatrixTransform.Analysis.Utils;
using NormeRex.PlugIns;
using NormeRex.Data.Report;
using NormeRex.Data.Report.Cell;
using NormeRex.Data.Report.Curve;
using Location = NormeRex.MatrixTransform.Analysis.ReportContents.CurveDataTable.Position;
using NormeRex.MatrixTransform.Analysis.ReportContents.CurveDataTable;
using NormeRex.MatrixTransform.Analysis.ReportContents.TransposedReportTable;
using TransformParameters=NormeRex.Data.Xml.MatrixTransformAnalysisTransformsTransformParametersParameter;

namespace NormeRex.MatrixTransform.Analysis.Generators
{
    public partial class TableGenerator:IDisposable
    {
        /// <summary>
        /// Forward equations keyed by fit method: Item1 is MathML whose {0}, {1}… placeholders
        /// stand for coefficients, and Item2 names them in index order. For StraightLine, "m,c"
        /// gives y = m x + c. For FourParameter, "d,a,c,b" gives y = d + (a − d)/(1 + (x/c)^b); {0}
        /// occurs twice, so d fills both slots. Polynomial n lists n + 1 names, from a for the
        /// constant term up to the x^n coefficient. The three Michaelis–Menten entries have an
        /// empty Item2 and no placeholders, spelling out their symbols directly; their placeholder
        /// versions live in ComplexEquationsWithValue.
        /// </summary>
        private static readonly Dictionary<FitMethod, Tuple<string, string>> Equations = new Dictionary<FitMethod, Tuple<string, string>>
                                                                                             {
                                                                                                    
                                                                                                     {FitMethod.StraightLine, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mi>x</mi><mo>+</mo><mi>{1}</mi></math>", "m,c") } ,
                                                                                                     {FitMethod.FourParameter, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mfrac><mrow><mi>{1}</mi><mo>-</mo><mi>{0}</mi></mrow><mrow><mn>1</mn><mo>+</mo><msup><mfenced separators=""|""><mfrac><mi>x</mi><mi>{2}</mi></mfrac></mfenced><mi>{3}</mi></msup></mrow></mfrac></math>", "d,a,c,b")},
                                                                                                     {FitMethod.FiveParameter, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mfrac><mrow><mi>{1}</mi><mo>-</mo><mi>{0}</mi></mrow><msup><mfenced open=""["" close=""]"" separators=""|""><mrow><mn>1</mn><mo>+</mo><msup><mfenced separators=""|""><mfrac><mi>x</mi><mi>{2}</mi></mfrac></mfenced><mi>{3}</mi></msup></mrow></mfenced><mi>{4}</mi></msup></mfrac></math>", "d,a,c,b,m") },
                                                                                                     {FitMethod.Polynomial2, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup></math>", "a,b,c") },
                                                                                                     {FitMethod.Polynomial3, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup></math>", "a,b,c,d") },
                                                                                                     {FitMethod.Polynomial4, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mi>{4}</mi><msup><mi>x</mi><mn>4</mn></msup></math>", "a,b,c,d,e") },
                                                                                                     {FitMethod.Polynomial5, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mi>{4}</mi><msup><mi>x</mi><mn>4</mn></msup><mo>+</mo><mi>{5}</mi><msup><mi>x</mi><mn>5</mn></msup></math>", "a,b,c,d,e,f") },
                                                                                                     {FitMethod.Polynomial6, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mi>{4}</mi><msup><mi>x</mi><mn>4</mn></msup><mo>+</mo><mi>{5}</mi><msup><mi>x</mi><mn>5</mn></msup><mo>+</mo><mi>{6}</mi><msup><mi>x</mi><mn>6</mn></msup></math>", "a,b,c,d,e,f,g")},
                                                                                                     {FitMethod.Polynomial7, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mi>{4}</mi><msup><mi>x</mi><mn>4</mn></msup><mo>+</mo><mi>{5}</mi><msup><mi>x</mi><mn>5</mn></msup><mo>+</mo><mi>{6}</mi><msup><mi>x</mi><mn>6</mn></msup><mo>+</mo><mi>{7}</mi><msup><mi>x</mi><mn>7</mn></msup></math>", "a,b,c,d,e,f,g,h")},
                                                                                                     {FitMethod.MichaelisMenten, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mfrac><mrow><msub><mi>V</mi><mrow><mi>m</mi><mi>a</mi><mi>x</mi></mrow></msub><mi>x</mi></mrow><mrow><msub><mi>K</mi><mi>m</mi></msub><mo>+</mo><mi>x</mi></mrow></mfrac></math>","") },
                                                                                                     {FitMethod.MichaelisMentenKinetic , new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>Y</mi><mn>0</mn><mo>-</mo><mi>&#x000A0;</mi><mfrac><mrow><mi>V</mi><mn>0</mn></mrow><mi>K</mi></mfrac><mo>(</mo><mn>1</mn><mo>-</mo><msup><mi>e</mi><mrow><mo>-</mo><mi>K</mi><mi>x</mi></mrow></msup><mo>)</mo></math>","") },
                                                                                                     {FitMethod.MichaelisMentenKineticNoY0, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>Y</mi><mn>0</mn><mo>-</mo><mi>&#x000A0;</mi><mfrac><mrow><mi>V</mi><mn>0</mn></mrow><mi>K</mi></mfrac><mo>(</mo><mn>1</mn><mo>-</mo><msup><mi>e</mi><mrow><mo>-</mo><mi>K</mi><mi>x</mi></mrow></msup><mo>)</mo></math>","") },
                                                                                                     {FitMethod.NonLinearExponentialDecay, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><msup><mi>e</mi><mrow><mo>-</mo><mi>{2}</mi><mi>x</mi></mrow></msup></math>", "a,b,c")} ,
                                                                                                     {FitMethod.NonLinearHalfTimeDecay, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mfrac><mi>{1}</mi><msup><mn>2</mn><mfrac><mi>x</mi><mi>{2}</mi></mfrac></msup></mfrac></math>", "a,b,c")},
                                                                                                     {FitMethod.NonLinearExponentialGrowth, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><msup><mi>e</mi><mrow><mi>{1}</mi><mi>x</mi></mrow></msup></math>", "a,b")},
                                                                                                     {FitMethod.Gaussian, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><msup><mi>e</mi><mfenced open=""["" close=""]"" separators=""|""><mrow><mi>{0}</mi><msup><mi>x</mi><mi>{2}</mi></msup><mo>+</mo><mi>{1}</mi><msup><mi>x</mi><mi>{3}</mi></msup></mrow></mfenced></msup><mo>-</mo><mn>1</mn></math>", "a,b,c,d") },
                                                                                                     {FitMethod.Power, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><msup><mi>x</mi><mi>{1}</mi></msup></math>", "a,b") },
                                                                                                     {FitMethod.LogLog, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><msup><mi>e</mi><mfenced><mrow><mo>-</mo><mfrac><msup><mfenced><mrow><mi>x</mi><mo>-</mo><mi>{1}</mi></mrow></mfenced><mn>2</mn></msup><mrow><mn>2</mn><msup><mi>{2}</mi><mn>2</mn></msup></mrow></mfrac></mrow></mfenced></msup></math>","a,b,c") } };


        /// <summary>
        /// Placeholder versions of the three Michaelis–Menten equations, with the same tuple shape
        /// as Equations: Item1 is the MathML template and Item2 the names in placeholder order.
        /// MichaelisMenten reads y = Vmax·x/(Km + x). In both kinetic entries {2} appears twice, as
        /// the divisor of V0 and inside the exponent, so K fills both slots. With Y0 = 1, V0 = 2
        /// and K = 0.5 the result is y = 1 − (2/0.5)(1 − e^(−0.5x)), or y = 1 − 4(1 − e^(−0.5x)).
        /// The two kinetic keys map to identical templates and name lists.
        /// </summary>
        private static readonly Dictionary<FitMethod, Tuple<string, string>> ComplexEquationsWithValue = new Dictionary<FitMethod, Tuple<string, string>>
                                                                                                              {
                                                                                                                  {
                                                                                                                      FitMethod.MichaelisMenten,
                                                                                                                      new
                                                                                                                          Tuple
                                                                                                                          <string, string>(
                                                                                                                          @"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mfrac><mrow><mi>{0}</mi><mi>x</mi></mrow><mrow><mi>{1}</mi><mo>+</mo><mi>x</mi></mrow></mfrac></math>",
                                                                                                                          "Vmax,Km")
                                                                                                                      },
                                                                                                                  {
                                                                                                                      FitMethod.
                                                                                                                          MichaelisMentenKinetic,
                                                                                                                      new
                                                                                                                          Tuple
                                                                                                                          <string, string>(
                                                                                                                          @"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mn></mn><mo>-</mo><mi>&#x000A0;</mi><mfrac><mrow><mi>{1}</mi><mn></mn></mrow><mi>{2}</mi></mfrac><mo>(</mo><mn>1</mn><mo>-</mo><msup><mi>e</mi><mrow><mo>-</mo><mi>{2}</mi><mi>x</mi></mrow></msup><mo>)</mo></math>",
                                                                                                                          "Y0,V0,K")
                                                                                                                      },
                                                                                                                  {
                                                                                                                      FitMethod.
                                                                                                                          MichaelisMentenKineticNoY0
                                                                                                                          ,
                                                                                                                      new
                                                                                                                          Tuple
                                                                                                                          <string, string>(
                                                                                                                          @"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mn></mn><mo>-</mo><mi>&#x000A0;</mi><mfrac><mrow><mi>{1}</mi><mn></mn></mrow><mi>{2}</mi></mfrac><mo>(</mo><mn>1</mn><mo>-</mo><msup><mi>e</mi><mrow><mo>-</mo><mi>{2}</mi><mi>x</mi></mrow></msup><mo>)</mo></math>",
                                                                                                                          "Y0,V0,K")
                                                                                                                      }
                                                                                                              };

        /// <summary>
        /// Inverse equations solving for x given y, present only for StraightLine, FourParameter
        /// and FiveParameter. Each name list repeats its Equations counterpart in the same order,
        /// so one set of coefficient values fills both the forward and inverse templates. For
        /// StraightLine, x = (y − c)/m; with m = 2, c = 1 and y = 5 that gives x = (5 − 1)/2 = 2.
        /// FourParameter reads x = c·((a − d)/(y − d) − 1)^(1/b). For any other method, the
        /// dictionary indexer throws KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        private static readonly Dictionary<FitMethod, Tuple<string, string>> EquationsInversed = new Dictionary<FitMethod, Tuple<string, string>>
                                                                                                      {
                                                                                                              
                                                                                                          {
                                                                                                              FitMethod.
                                                                                                                  StraightLine,
                                                                                                              new
                                                                                                                  Tuple
                                                                                                                  <string, string>(
                                                                                                                  @"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>x</mi><mo>=</mo><mfrac><mrow><mi>y</mi><mo>-</mo><mi>{1}</mi></mrow><mrow><mi>{0}</mi></mrow></mfrac></math>",
                                                                                                                  "m,c")
                                                                                                          },
                                                                                                          {
                                                                                                              FitMethod
                                                                                                                  .
                                                                                                                  FourParameter
                                                                                                                  ,
                                                                                                              new
                                                                                                                  Tuple
                                                                                                                  <string, string>(
                                                                                                                  @"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>x</mi><mo>=</mo><msup><mrow><mi>{2}</mi><mfenced separators=""|""><mrow><mfrac><mrow><mi>{1}</mi><mo>-</mo><mi>{0}</mi></mrow><mrow><mi>y</mi><mo>-</mo><mi>{0}</mi></mrow></mfrac><mo>-</mo><mn>1</mn></mrow></mfenced></mrow><mrow><mfrac><mrow><mn>1</mn></mrow><mrow><mi>{3}</mi></mrow></mfrac></mrow></msup></math>",
                                                                                                                  "d,a,c,b")
                                                                                                          },
                                                                                                          {
                                                                                                              FitMethod
                                                                                                                  .
                                                                                                                  FiveParameter
                                                                                                                  ,
                                                                                                              new
                                                                                                                  Tuple
                                                                                                                  <string, string>(
                                                                                                                  @"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>x</mi><mo>=</mo><mi>{2}</mi><msup><mrow><mfenced open=""["" close=""]"" separators=""|""><mrow><msup><mrow><mfenced separators=""|""><mrow><mfrac><mrow><mi>{1}</mi><mo>-</mo><mi>{0}</mi></mrow><mrow><mi>y</mi><mo>-</mo><mi>{0}</mi></mrow></mfrac></mrow></mfenced></mrow><mrow><mfrac><mrow><mn>1</mn></mrow><mrow><mi>{4}</mi></mrow></mfrac></mrow></msup><mo>-</mo><mn>1</mn></mrow></mfenced></mrow><mrow><mfrac><mrow><mn>1</mn></mrow><mrow><mi>{3}</mi></mrow></mfrac></mrow></msup></math>",
                                                                                                                  "d,a,c,b,m")
                                                                                                          }
                                                                                                      };

        /// <summary>
        /// Converts a curve-table position into a number through PositionHelpers.ToPositionNum,
        /// passing the current layout's width and height. It reads the instance field _layout, so
        /// that field must be set before the method is called.
        /// </summary>
        private int me(Location x)
        {
            // Subtracting one shifts the helper's result down by one. A position number of 1
            // becomes 0, and 13 becomes 12.
            return PositionHelpers.ToPositionNum(x.Location, _layout.Width, _layout.Height) - 1;
        }

        /// <summary>
        /// Collects the working state for one curve overlay while its chart and evaluation table
        /// are assembled. This state is the overlay definition, two series lists, running axis
        /// bounds and a preconfigured evaluation table. Each instance starts with empty lists and
        /// unset bounds, so one context should be built per overlay.
        /// </summary>
        private class CurveOverlayContext
        {
            /// <summary>
            /// The overlay definition is fixed once the constructor assigns it. Only code inside
            /// this class can replace it.
            /// </summary>
            internal MatrixTransformAnalysisReportCurveOverlay CurveOverlay { get; private set; }
            /// <summary>
            /// The list reference cannot be reassigned from outside, but callers can add and remove
            /// series in it freely.
            /// </summary>
            internal List<ChartTypeDataSeries> AnalysisControlSeries { get; private set; }
            internal List<ReportChartSeries> ReportChartSeries { get; private set; }
            /// <summary>
            /// Unlike the other members, the four bounds have public setters so surrounding code
            /// can widen them as data is added.
            /// </summary>
            internal double MinX { get; set; }
            internal double MaxX { get; set; }
            internal double MinY { get; set; }
            internal double MaxY { get; set; }
            internal EvaluationTableData EvaluationTable { get; private set; }
            public CurveOverlayContext(MatrixTransformAnalysisReportCurveOverlay curveOverlay)
            {
                CurveOverlay = curveOverlay;
                AnalysisControlSeries = new List<ChartTypeDataSeries>();
                ReportChartSeries = new List<ReportChartSeries>( );
                // Each minimum starts at double.MaxValue and each maximum at double.MinValue, the
                // usual seeds for a running minimum and maximum. With these seeds, the first value
                // merged with Math.Min or Math.Max becomes the bound. Until a value has been
                // merged, MinX is greater than MaxX, and MinY is greater than MaxY.
                MinX = double.MaxValue;
                MaxX = double.MinValue;
                MinY = double.MaxValue;
                MaxY = double.MinValue;
                // The table is set up to show a description and a bold first column headed
                // "Curve", with the header row and expression omitted. Every context built here
                // carries the same Id string.
                EvaluationTable = new EvaluationTableData()
                {
                    Id = "EvaluationTableCurveOverlay1",
                    IncludeDescription = true,
                    IncludeHeader = false,
                    IncludeExpression = false,
                    IncludeFirstColumn = true,
                    FirstColumnHeader = "Curve",
                    FirstColumnIsBold = true
                };
            }
        }

        /// <summary>
        /// Holds the x/y samples for one position, together with a flag for the position as a
        /// whole. That flag is kept apart from the flags on the individual points.
        /// </summary>
        private class XyDataPosition
        {
            public bool IsPositionFlagged { get; set; }
            public List<KineticPoint> Value { get; set; }
            public XyDataPosition()
            {
                // The list starts empty so points can be added right after construction without a
                // null check. The public setter can still swap it for another list or for null.
                Value = new List<KineticPoint>();
            }
        }

        /// <summary>
        /// A single kinetic sample: an x value, a y value, and a flag recorded with the point. All
        /// three properties stay settable after construction.
        /// </summary>
        private class KineticPoint
        {
            public KineticPoint(double x, double y, bool isFlagged)
            {
                X = x;
                Y = y;
                IsFlagged = isFlagged;
            }
            public bool IsFlagged { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
        }

        /// <summary>
        /// Bundles everything needed to emit one report table row: the cell texts, the replicate
        /// style, a highlight switch and an optional stock image.
        /// </summary>
        private class TableRowInfo
        {
            /// <summary>
            /// Arguments are stored as given, with no copying or validation. The row keeps a
            /// reference to the caller's result list, so later changes to that list show up in the
            /// row.
            /// </summary>
            public TableRowInfo(List<string> result, ReplicateStyle style, bool highlightRow, StockImageType? stockImage)
            {
                Result = result;
                Style = style;
                HighlightRow = highlightRow;
                StockImage = stockImage;
            }
            /// <summary>
            /// Nullable, so a row can carry no stock image at all. Null is a valid value here and
            /// the constructor accepts it.
            /// </summary>
            public  StockImageType? StockImage { get; set; }
            /// <summary>
            /// The cell strings for the row, in the order the caller supplied them.
            /// </summary>
            public List<string> Result { get; set; }
            public ReplicateStyle Style { get; set; }
            /// <summary>
            /// Set independently of Style, so a row can be highlighted whatever replicate style it
            /// uses.
            /// </summary>
            public bool HighlightRow { get; set; }
        }
    }
}
