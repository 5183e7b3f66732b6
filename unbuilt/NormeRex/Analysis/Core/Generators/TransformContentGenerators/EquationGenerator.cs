/*
 * Turns one curve-fit equation request into a MathML fragment for a report, or into nothing when
 * it can't be rendered. Three static tables pair each fit method with a MathML template and a
 * comma-separated list of parameter names. They hold the forward equations, value-filled variants
 * for three methods whose symbolic form has the names built into the markup, and the inverse
 * equations solved for x. DoGenerate checks that the fit succeeded, and GetEquation checks that
 * the method has a template for the requested kind. GetFitEquation then fills the template's {n}
 * slots either with the parameter names themselves or with the fitted values looked up by those
 * names. An empty string at any stage means no EquationData is yielded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.Generators.TransformContentGenerators
{
    /// <summary>
    /// Yields at most one EquationData per generation, built from the EquationContent passed to the
    /// constructor.
    /// </summary>
    internal class EquationGenerator : TransformContentGeneratorBase
    {
        /// <summary>
        /// Forward equations keyed by fit method. Item1 is a MathML template whose {n} slots take
        /// the names in Item2 by position. For example, Hill's "d,a,c,b" makes {0}=d, {1}=a, {2}=c
        /// and {3}=b, which renders y = d + (a − d)/(1 + (x/c)^b). Entries with an empty Item2 have
        /// no slots, so they render the same text whichever equation type asks for them.
        /// FourthOrderPolynomial and Quartic share identical markup.
        /// </summary>
        private static readonly Dictionary<FitMethod, Tuple<string, string>> Equations = new Dictionary<FitMethod, Tuple<string, string>>
        {
            { FitMethod.StraightLine, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mi>x</mi><mo>+</mo><mi>{1}</mi></math>", "m,c") },
            { FitMethod.Hill, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mfrac><mrow><mi>{1}</mi><mo>-</mo><mi>{0}</mi></mrow><mrow><mn>1</mn><mo>+</mo><msup><mfenced separators=""|""><mfrac><mi>x</mi><mi>{2}</mi></mfrac></mfenced><mi>{3}</mi></msup></mrow></mfrac></math>", "d,a,c,b") },
            { FitMethod.FourPL, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mfrac><mrow><mi>{1}</mi><mo>-</mo><mi>{0}</mi></mrow><msup><mfenced open=""["" close=""]"" separators=""|""><mrow><mn>1</mn><mo>+</mo><msup><mfenced separators=""|""><mfrac><mi>x</mi><mi>{2}</mi></mfrac></mfenced><mi>{3}</mi></msup></mrow></mfenced><mi>{4}</mi></msup></mfrac></math>", "d,a,c,b,m") },
            { FitMethod.Quadratic, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup></math>", "a,b,c") },
            { FitMethod.Cubic, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup></math>", "a,b,c,d") },
            { FitMethod.FourthOrderPolynomial, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mi>{4}</mi><msup><mi>x</mi><mn>4</mn></msup></math>", "a,b,c,d,e") },
            { FitMethod.Quartic, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mi>{4}</mi><msup><mi>x</mi><mn>4</mn></msup></math>", "a,b,c,d,e") },
            { FitMethod.Quintic, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mi>{4}</mi><msup><mi>x</mi><mn>4</mn></msup><mo>+</mo><mi>{5}</mi><msup><mi>x</mi><mn>5</mn></msup></math>", "a,b,c,d,e,f") },
            { FitMethod.Sextic, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mi>{4}</mi><msup><mi>x</mi><mn>4</mn></msup><mo>+</mo><mi>{5}</mi><msup><mi>x</mi><mn>5</mn></msup><mo>+</mo><mi>{6}</mi><msup><mi>x</mi><mn>6</mn></msup></math>", "a,b,c,d,e,f,g") },
            { FitMethod.MichaelisMenten, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mfrac><mrow><msub><mi>V</mi><mrow><mi>m</mi><mi>a</mi><mi>x</mi></mrow></msub><mi>x</mi></mrow><mrow><msub><mi>K</mi><mi>m</mi></msub><mo>+</mo><mi>x</mi></mrow></mfrac></math>", "") },
            { FitMethod.InitialRate, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>Y</mi><mn>0</mn><mo>-</mo><mi>&#x000A0;</mi><mfrac><mrow><mi>V</mi><mn>0</mn></mrow><mi>K</mi></mfrac><mo>(</mo><mn>1</mn><mo>-</mo><msup><mi>e</mi><mrow><mo>-</mo><mi>K</mi><mi>x</mi></mrow></msup><mo>)</mo></math>", "") },
            { FitMethod.FinitePoint, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>Y</mi><mn>0</mn><mo>-</mo><mi>&#x000A0;</mi><mfrac><mrow><mi>V</mi><mn>0</mn></mrow><mi>K</mi></mfrac><mo>(</mo><mn>1</mn><mo>-</mo><msup><mi>e</mi><mrow><mo>-</mo><mi>K</mi><mi>x</mi></mrow></msup><mo>)</mo></math>", "") },
            { FitMethod.Exponential, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><msup><mi>e</mi><mrow><mo>-</mo><mi>{2}</mi><mi>x</mi></mrow></msup></math>", "a,b,c") },
            { FitMethod.Exponential2, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mfrac><mi>{1}</mi><msup><mn>2</mn><mfrac><mi>x</mi><mi>{2}</mi></mfrac></msup></mfrac></math>", "a,b,c") },
            { FitMethod.ExponentialSimple, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><msup><mi>e</mi><mrow><mi>{1}</mi><mi>x</mi></mrow></msup></math>", "a,b") },
            { FitMethod.LogNormal, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><msup><mi>e</mi><mfenced open=""["" close=""]"" separators=""|""><mrow><mi>{0}</mi><msup><mi>x</mi><mi>{2}</mi></msup><mo>+</mo><mi>{1}</mi><msup><mi>x</mi><mi>{3}</mi></msup></mrow></mfenced></msup><mo>-</mo><mn>1</mn></math>", "a,b,c,d") },
            { FitMethod.Power, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><msup><mi>x</mi><mi>{1}</mi></msup></math>", "a,b") },
            { FitMethod.Gaussian, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><msup><mi>e</mi><mfenced><mrow><mo>-</mo><mfrac><msup><mfenced><mrow><mi>x</mi><mo>-</mo><mi>{1}</mi></mrow></mfenced><mn>2</mn></msup><mrow><mn>2</mn><msup><mi>{2}</mi><mn>2</mn></msup></mrow></mfrac></mrow></mfenced></msup></math>", "a,b,c") }
        };

        /// <summary>
        /// Used instead of Equations only for FitEquationWithValues, because the symbolic templates
        /// for these three methods carry their parameter names as fixed text and have nowhere to
        /// put values. A slot may repeat: InitialRate and FinitePoint use {2} (K) twice, and
        /// string.Format fills both from the same argument.
        /// </summary>
        private static readonly Dictionary<FitMethod, Tuple<string, string>> ComplexEquationsWithValue = new Dictionary<FitMethod, Tuple<string, string>>
        {
            { FitMethod.MichaelisMenten, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mfrac><mrow><mi>{0}</mi><mi>x</mi></mrow><mrow><mi>{1}</mi><mo>+</mo><mi>x</mi></mrow></mfrac></math>", "Vmax,Km") },
            { FitMethod.InitialRate, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mn></mn><mo>-</mo><mi>&#x000A0;</mi><mfrac><mrow><mi>{1}</mi><mn></mn></mrow><mi>{2}</mi></mfrac><mo>(</mo><mn>1</mn><mo>-</mo><msup><mi>e</mi><mrow><mo>-</mo><mi>{2}</mi><mi>x</mi></mrow></msup><mo>)</mo></math>", "Y0,V0,K") },
            { FitMethod.FinitePoint, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>y</mi><mo>=</mo><mi>{0}</mi><mn></mn><mo>-</mo><mi>&#x000A0;</mi><mfrac><mrow><mi>{1}</mi><mn></mn></mrow><mi>{2}</mi></mfrac><mo>(</mo><mn>1</mn><mo>-</mo><msup><mi>e</mi><mrow><mo>-</mo><mi>{2}</mi><mi>x</mi></mrow></msup><mo>)</mo></math>", "Y0,V0,K") }
        };

        /// <summary>
        /// Inverse forms solved for x, available only for these three methods, so an inverse type
        /// asked for any other method renders nothing. The name lists match the forward entries.
        /// For example, StraightLine's "m,c" gives x = (y − c)/m.
        /// </summary>
        private static readonly Dictionary<FitMethod, Tuple<string, string>> EquationsInversed = new Dictionary<FitMethod, Tuple<string, string>>
        {
            { FitMethod.StraightLine, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>x</mi><mo>=</mo><mfrac><mrow><mi>y</mi><mo>-</mo><mi>{1}</mi></mrow><mrow><mi>{0}</mi></mrow></mfrac></math>", "m,c") },
            {
                FitMethod.Hill, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>x</mi><mo>=</mo><mi>{2}</mi><msup><mrow><mfenced separators=""|""><mrow><mfrac><mrow><mi>{1}</mi><mo>-</mo><mi>{0}</mi></mrow><mrow><mi>y</mi><mo>-</mo><mi>{0}</mi></mrow></mfrac><mo>-</mo><mn>1</mn></mrow></mfenced></mrow><mrow><mfrac><mrow><mn>1</mn></mrow><mrow><mi>{3}</mi></mrow></mfrac></mrow></msup></math>", "d,a,c,b")
            },
            {
                FitMethod.FourPL, new Tuple<string, string>(@"<math xmlns=""http://www.w3.org/1998/Math/MathML""><mi>x</mi><mo>=</mo><mi>{2}</mi><msup><mrow><mfenced open=""["" close=""]"" separators=""|""><mrow><msup><mrow><mfenced separators=""|""><mrow><mfrac><mrow><mi>{1}</mi><mo>-</mo><mi>{0}</mi></mrow><mrow><mi>y</mi><mo>-</mo><mi>{0}</mi></mrow></mfrac></mrow></mfenced></mrow><mrow><mfrac><mrow><mn>1</mn></mrow><mrow><mi>{4}</mi></mrow></mfrac></mrow></msup><mo>-</mo><mn>1</mn></mrow></mfenced></mrow><mrow><mfrac><mrow><mn>1</mn></mrow><mrow><mi>{3}</mi></mrow></mfrac></mrow></msup></math>", "d,a,c,b,m")
            }
        };

        /// <summary>
        /// The equation object is kept as given; its FitResult, Equation and EquationType drive
        /// every later step.
        /// </summary>
        public EquationGenerator(IGeneratorContext generatorContext, ICalculationLoggerBase logger, TransformContentReportContent contentItem, EquationContent equation, int zContainerNum)
            : base(generatorContext, logger, contentItem, zContainerNum)
        {
            Equation = equation;
        }

        private EquationContent Equation { get; }

        protected override IEnumerable<ITableData> DoGenerate(string transformContentId)
        {
            // A failed fit has no usable parameters, so the equation is skipped entirely rather
            // than shown with names or partial values.
            if (!Equation.FitResult.IsSuccess)
            {
                yield break;
            }

            // Empty means either that no template exists for this method and equation type, or
            // that a fitted value was missing; in both cases nothing is yielded. The string is
            // built again below, so the lookups and formatting run twice.
            if (string.IsNullOrEmpty(GetEquation(Equation)))
            {
                yield break;
            }

            // Id concatenates the transform content id and the equation's own ID; for example,
            // "T1" and "Eq2" give "T1Eq2".
            var returnEquation = new EquationData
            {
                Id = transformContentId + Equation.ID,
                MathMLString = GetEquation(Equation),
                Float = Equation.Float
            };
            yield return returnEquation;
        }

        /// <summary>
        /// Guards GetFitEquation against missing dictionary keys. The forward types must find the
        /// method in Equations and the inverse types in EquationsInversed, otherwise the empty
        /// string signals that there is no equation. The forward check also covers the value
        /// variant, since every ComplexEquationsWithValue key is also in Equations.
        /// </summary>
        private string GetEquation(EquationContent equation)
        {
            switch (equation.EquationType)
            {
                case EquationType.FitEquation:
                case EquationType.FitEquationWithValues:
                    if (!Equations.ContainsKey(equation.Equation))
                        return string.Empty;
                    break;
                case EquationType.FitEquationInverse:
                case EquationType.FitEquationInverseWithValues:
                    if (!EquationsInversed.ContainsKey(equation.Equation))
                        return string.Empty;
                    break;
            }

            return GetFitEquation(equation);
        }

        /// <summary>
        /// Picks the template (the value variant for the three special methods, otherwise forward
        /// or inverse by type), then fills it with the result of GetFormatParams. A null parameter
        /// array, meaning some fitted value was missing, yields the empty string instead of a
        /// partly filled equation.
        /// </summary>
        private string GetFitEquation(EquationContent equation)
        {
            String return_eqn;
            var equationFormat = IsComplexEquationWithValue(equation) ?
                ComplexEquationsWithValue[equation.Equation].Item1 :
                GetEquationFormat(equation);

            string[] returnParams = GetFormatParams(equation);

            if (returnParams != null)
            {
                // With symbolic types the arguments are the names themselves, so StraightLine
                // renders y = m x + c; with value types they are the formatted numbers. An empty
                // argument array works for templates that have no slots.
                return_eqn = string.Format(equationFormat, returnParams);
            }
            else
            {
                return_eqn = string.Empty;
            }
            return return_eqn;
        }

        /// <summary>
        /// Returns the strings for the template slots in slot order, or null when any named
        /// parameter is absent from the fit result.
        /// </summary>
        private string[] GetFormatParams(EquationContent equation)
        {
            // RemoveEmptyEntries turns an empty name list, as in MichaelisMenten's symbolic form,
            // into an empty array rather than an array holding one empty name.
            var parameters = IsComplexEquationWithValue(equation) ? 
                ComplexEquationsWithValue[equation.Equation].Item2.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries) :
                GetEquationFormatParams(equation).Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            // Symbolic kinds need no fit values, so the names are returned unchanged and appear as
            // letters in the equation.
            if (equation.EquationType == EquationType.FitEquation || equation.EquationType == EquationType.FitEquationInverse)
            {
                return parameters;
            }

            var returnParams = new List<string>();
            foreach (var param in parameters)
            {
                // One missing name aborts the whole list, so an equation is never shown with some
                // slots unfilled.
                FitParameter p = equation.FitResult.FitParameters.ByParameter(param);
                if (p == null)
                    return null;

                // Values are formatted in the current culture, so the decimal separator follows
                // the user's settings.
                returnParams.Add(DoubleFormatting.Format(p.Value, System.Globalization.CultureInfo.CurrentCulture));
            }

            return returnParams.ToArray();
        }

        /// <summary>
        /// Forward template for FitEquation and FitEquationWithValues, and the inverse one for
        /// every other type; GetEquation has already ensured the key exists.
        /// </summary>
        private string GetEquationFormat(EquationContent equation)
        {
            return equation.EquationType == EquationType.FitEquation || equation.EquationType == EquationType.FitEquationWithValues
                ? Equations[equation.Equation].Item1 : EquationsInversed[equation.Equation].Item1;
        }

        /// <summary>
        /// Uses the same selection rule as GetEquationFormat but returns the name list, so the
        /// template and its names always come from the same entry.
        /// </summary>
        private string GetEquationFormatParams(EquationContent equation)
        {
            var returnFitMethodParams =
                equation.EquationType == EquationType.FitEquation || equation.EquationType == EquationType.FitEquationWithValues
                    ? Equations[equation.Equation]
                    : EquationsInversed[equation.Equation];

            return returnFitMethodParams.Item2;
        }

        /// <summary>
        /// Only the forward with-values kind switches to the special templates.
        /// FitEquationInverseWithValues for these methods already fails the EquationsInversed check
        /// in GetEquation and renders nothing.
        /// </summary>
        private bool IsComplexEquationWithValue(EquationContent equation)
        {
            return ComplexEquationsWithValue.ContainsKey(equation.Equation) && equation.EquationType == EquationType.FitEquationWithValues;
        }
    }
}
