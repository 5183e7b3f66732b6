/*
 * Turns a curve-fit result into a MathML equation for a report. Three static tables hold the
 * templates: each entry has MathML with numbered placeholders and a comma-separated list of
 * parameter names, and a name's position in the list is its placeholder index. GenerateTableData
 * asks GetMathMLString for the markup, which first checks that the fit method has a template for
 * the requested direction, forward or inverse. GetMathML then picks the template,
 * GetFormattingParameters supplies either the parameter names or their fitted values, and
 * string.Format merges the two. A missing template or a missing fitted parameter yields an empty
 * string, and then no table data is produced.
 */
using NormeRex.Analysis.Core;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Charting
{
    /// <summary>
    /// Produces at most one equation entry. The base class receives the context, logger, report
    /// content and index; this class only adds the equation content.
    /// </summary>
    internal class EquationMathMlGenerator : TransformContentGeneratorBase
    {
        #region Fields

        /// <summary>
        /// Read on every generation. The fit method selects the template, the equation type selects
        /// forward or inverse and names or values, and the fit result supplies the success flag and
        /// the parameter values.
        /// </summary>
        private readonly EquationContent _equationContent;

        /// <summary>
        /// Forward templates, keyed by fit method. The order in Item2 sets placeholder indices and
        /// need not match the order in the formula: for Item4PL, "d,a,c,b" gives {0}=d, {1}=a,
        /// {2}=c and {3}=b, so the name form reads y = d + (a − d)/(1 + (x/c)^b). Entries with an
        /// empty Item2 contain no placeholders and pass through formatting unchanged. Any literal
        /// brace added to a template must be doubled, because string.Format parses it.
        /// </summary>
        private static readonly Dictionary<FitMethod, Tuple<string, string>> _equations = new Dictionary<FitMethod, Tuple<string, string>>
        {
            { FitMethod.LinearRegression, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><mi>x</mi><mo>+</mo><mi>{1}</mi></math>", "m,c") },
            { FitMethod.Item4PL, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mfrac><mrow><mi>{1}</mi><mo>-</mo><mi>{0}</mi></mrow><mrow><mn>1</mn><mo>+</mo><msup><mfenced separators=\"|\"><mfrac><mi>x</mi><mi>{2}</mi></mfrac></mfenced><mi>{3}</mi></msup></mrow></mfrac></math>", "d,a,c,b") },
            { FitMethod.Item5PL, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mfrac><mrow><mi>{1}</mi><mo>-</mo><mi>{0}</mi></mrow><msup><mfenced open=\"[\" close=\"]\" separators=\"|\"><mrow><mn>1</mn><mo>+</mo><msup><mfenced separators=\"|\"><mfrac><mi>x</mi><mi>{2}</mi></mfrac></mfenced><mi>{3}</mi></msup></mrow></mfenced><mi>{4}</mi></msup></mfrac></math>", "d,a,c,b,m") },
            { FitMethod.QuadraticRegression, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup></math>", "a,b,c") },
            { FitMethod.CubicRegression, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup></math>", "a,b,c,d") },
            { FitMethod.QuarticRegression, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mi>{4}</mi><msup><mi>x</mi><mn>4</mn></msup></math>", "a,b,c,d,e") },
            { FitMethod.PolynomialOrder4Regression, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mi>{4}</mi><msup><mi>x</mi><mn>4</mn></msup></math>", "a,b,c,d,e") },
            { FitMethod.QuinticRegression, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mi>{4}</mi><msup><mi>x</mi><mn>4</mn></msup><mo>+</mo><mi>{5}</mi><msup><mi>x</mi><mn>5</mn></msup></math>", "a,b,c,d,e,f") },
            { FitMethod.PolynomialOrder5Regression, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><mi>x</mi><mo>+</mo><mi>{2}</mi><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>{3}</mi><msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mi>{4}</mi><msup><mi>x</mi><mn>4</mn></msup><mo>+</mo><mi>{5}</mi><msup><mi>x</mi><mn>5</mn></msup></math>", "a,b,c,d,e,f") },
            { FitMethod.MichaelisMenten, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mfrac><mrow><msub><mi>V</mi><mrow><mi>m</mi><mi>a</mi><mi>x</mi></mrow></msub><mi>x</mi></mrow><mrow><msub><mi>K</mi><mi>m</mi></msub><mo>+</mo><mi>x</mi></mrow></mfrac></math>", "") },
            { FitMethod.SubstrateDepletion, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>Y</mi><mn>0</mn><mo>-</mo><mi>&#x000A0;</mi><mfrac><mrow><mi>V</mi><mn>0</mn></mrow><mi>K</mi></mfrac><mo>(</mo><mn>1</mn><mo>-</mo><msup><mi>e</mi><mrow><mo>-</mo><mi>K</mi><mi>x</mi></mrow></msup><mo>)</mo></math>", "") },
            { FitMethod.SubstrateDepletionFixedY0, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>Y</mi><mn>0</mn><mo>-</mo><mi>&#x000A0;</mi><mfrac><mrow><mi>V</mi><mn>0</mn></mrow><mi>K</mi></mfrac><mo>(</mo><mn>1</mn><mo>-</mo><msup><mi>e</mi><mrow><mo>-</mo><mi>K</mi><mi>x</mi></mrow></msup><mo>)</mo></math>", "") },
            { FitMethod.ExponentialDecay, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mi>{1}</mi><msup><mi>e</mi><mrow><mo>-</mo><mi>{2}</mi><mi>x</mi></mrow></msup></math>", "a,b,c") },
            { FitMethod.ExponentialHalfLife, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><mfrac><mi>{1}</mi><msup><mn>2</mn><mfrac><mi>x</mi><mi>{2}</mi></mfrac></msup></mfrac></math>", "a,b,c") },
            { FitMethod.ExponentialGrowth, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><mo>+</mo><msup><mi>e</mi><mrow><mi>{1}</mi><mi>x</mi></mrow></msup></math>", "a,b") },
            { FitMethod.DoublePowerExponential, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><msup><mi>e</mi><mfenced open=\"[\" close=\"]\" separators=\"|\"><mrow><mi>{0}</mi><msup><mi>x</mi><mi>{2}</mi></msup><mo>+</mo><mi>{1}</mi><msup><mi>x</mi><mi>{3}</mi></msup></mrow></mfenced></msup><mo>-</mo><mn>1</mn></math>", "a,b,c,d") },
            { FitMethod.Power, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><msup><mi>x</mi><mi>{1}</mi></msup></math>", "a,b") },
            { FitMethod.Gaussian, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><msup><mi>e</mi><mfenced><mrow><mo>-</mo><mfrac><msup><mfenced><mrow><mi>x</mi><mo>-</mo><mi>{1}</mi></mrow></mfenced><mn>2</mn></msup><mrow><mn>2</mn><msup><mi>{2}</mi><mn>2</mn></msup></mrow></mfrac></mrow></mfenced></msup></math>", "a,b,c") },
        };

        /// <summary>
        /// Used instead of the forward table only when values are requested (see IsCustomEquation).
        /// It gives placeholders to the methods whose forward entries are fixed symbols. In both
        /// substrate-depletion entries {2} (K) appears twice, so one fitted value fills both the
        /// denominator and the exponent.
        /// </summary>
        private static readonly Dictionary<FitMethod, Tuple<string, string>> _customEquations = new Dictionary<FitMethod, Tuple<string, string>>
        {
            { FitMethod.MichaelisMenten, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mfrac><mrow><mi>{0}</mi><mi>x</mi></mrow><mrow><mi>{1}</mi><mo>+</mo><mi>x</mi></mrow></mfrac></math>", "Vmax,Km") },
            { FitMethod.SubstrateDepletion, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><mn></mn><mo>-</mo><mi>&#x000A0;</mi><mfrac><mrow><mi>{1}</mi><mn></mn></mrow><mi>{2}</mi></mfrac><mo>(</mo><mn>1</mn><mo>-</mo><msup><mi>e</mi><mrow><mo>-</mo><mi>{2}</mi><mi>x</mi></mrow></msup><mo>)</mo></math>", "Y0,V0,K") },
            { FitMethod.SubstrateDepletionFixedY0, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>y</mi><mo>=</mo><mi>{0}</mi><mn></mn><mo>-</mo><mi>&#x000A0;</mi><mfrac><mrow><mi>{1}</mi><mn></mn></mrow><mi>{2}</mi></mfrac><mo>(</mo><mn>1</mn><mo>-</mo><msup><mi>e</mi><mrow><mo>-</mo><mi>{2}</mi><mi>x</mi></mrow></msup><mo>)</mo></math>", "Y0,V0,K") },
        };

        /// <summary>
        /// Inverse templates, which give x in terms of y, exist only for these three methods; an
        /// inverse request for any other method yields an empty string and no output. The name
        /// lists match the forward ones, e.g. linear becomes x = (y − c)/m with {0}=m and {1}=c.
        /// </summary>
        private static readonly Dictionary<FitMethod, Tuple<string, string>> _inverseEquations = new Dictionary<FitMethod, Tuple<string, string>>
        {
            { FitMethod.LinearRegression, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>x</mi><mo>=</mo><mfrac><mrow><mi>y</mi><mo>-</mo><mi>{1}</mi></mrow><mrow><mi>{0}</mi></mrow></mfrac></math>", "m,c") },
            { FitMethod.Item4PL, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>x</mi><mo>=</mo><mi>{2}</mi><msup><mrow><mfenced separators=\"|\"><mrow><mfrac><mrow><mi>{1}</mi><mo>-</mo><mi>{0}</mi></mrow><mrow><mi>y</mi><mo>-</mo><mi>{0}</mi></mrow></mfrac><mo>-</mo><mn>1</mn></mrow></mfenced></mrow><mrow><mfrac><mrow><mn>1</mn></mrow><mrow><mi>{3}</mi></mrow></mfrac></mrow></msup></math>", "d,a,c,b") },
            { FitMethod.Item5PL, new Tuple<string, string>("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>x</mi><mo>=</mo><mi>{2}</mi><msup><mrow><mfenced open=\"[\" close=\"]\" separators=\"|\"><mrow><msup><mrow><mfenced separators=\"|\"><mrow><mfrac><mrow><mi>{1}</mi><mo>-</mo><mi>{0}</mi></mrow><mrow><mi>y</mi><mo>-</mo><mi>{0}</mi></mrow></mfrac></mrow></mfenced></mrow><mrow><mfrac><mrow><mn>1</mn></mrow><mrow><mi>{4}</mi></mrow></mfrac></mrow></msup><mo>-</mo><mn>1</mn></mrow></mfenced></mrow><mrow><mfrac><mrow><mn>1</mn></mrow><mrow><mi>{3}</mi></mrow></mfrac></mrow></msup></math>", "d,a,c,b,m") },
        };

        #endregion

        #region Properties

        private EquationContent Equation
            => _equationContent;

        #endregion

        #region Constructors

        public EquationMathMlGenerator(IGeneratorContext generatorContext, ICalculationLoggerBase calculationLogger, TransformContentReportContent reportContent, EquationContent equationContent, int index)
            : base(generatorContext, calculationLogger, reportContent, index)
        {
            _equationContent = equationContent;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Yields one entry whose Id joins the caller's id and the equation ID with an underscore,
        /// e.g. "eq1" and "3" give "eq1_3". The markup is built twice: once for the emptiness check
        /// and once for the value.
        /// </summary>
        protected override IEnumerable<ITableData> GenerateTableData(string equationId)
        {
            // Check to see if the fit converged and if there is an equation to be shown
            if (Equation.FitResult.IsSuccess && !string.IsNullOrEmpty(GetMathMLString(Equation)))
            {
                EquationData equationData = new EquationData
                {
                    Id = $"{equationId}_{Equation.ID}",
                    MathMLString = GetMathMLString(Equation),
                    Float = Equation.Float,
                };
                yield return equationData;
            }
        }

        /// <summary>
        /// Get the fit equation formatted with fit parameter values
        /// </summary>
        /// <param name="equation">Equation</param>
        private string GetMathMLString(EquationContent equation)
        {
            // These guards run before GetMathML because the later indexer lookups would throw
            // KeyNotFoundException for a method missing from its table. Returning an empty string
            // instead lets GenerateTableData skip the equation.
            if(equation.EquationType == EquationType.FitEquation || equation.EquationType == EquationType.FitEquationWithValues)
            {
                if (!_equations.ContainsKey(equation.Equation))
                    return string.Empty;
            }
            // The same guard for the inverse types. In practice it admits only linear, 4PL and 5PL
            // fits.
            if (equation.EquationType == EquationType.FitEquationInverse || equation.EquationType == EquationType.FitEquationInverseWithValues)
            {
                if (!_inverseEquations.ContainsKey(equation.Equation))
                    return string.Empty;
            }
            return GetMathML(equation);
        }

        /// <summary>
        /// Get the fit equation formatted with fit parameters or values
        /// </summary>
        /// <param name="equation"></param>
        private string GetMathML(EquationContent equation)
        {
            // The custom table takes priority. For MichaelisMenten with values, its template with
            // {0} and {1} replaces the forward entry that shows fixed Vmax and Km symbols. The
            // indexer is reached only after IsCustomEquation has confirmed the key exists.
            string mathMl = IsCustomEquation(equation) ?
                _customEquations[equation.Equation].Item1 : GetEquationFormattingString(equation);
            string[] formatParameters = GetFormattingParameters(equation);
            // A null array means a fitted parameter was not found. Returning an empty string then
            // drops the equation instead of showing unfilled placeholders.
            return formatParameters != null ? string.Format(mathMl, formatParameters) : string.Empty;
        }

        /// <summary>
        /// Get the fit parameter names or values used to format the equation
        /// </summary>
        /// <param name="equation">Equation</param>
        private string[] GetFormattingParameters(EquationContent equation)
        {
            // RemoveEmptyEntries turns an empty name list into an empty array, so fixed-symbol
            // templates are formatted with no arguments. The custom list is used under the same
            // condition as the custom template, so names and placeholders come from the same
            // entry.
            string[] parameters = !IsCustomEquation(equation) ?
                GetParameterCollection(equation).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries) :
                _customEquations[equation.Equation].Item2.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            // Both name-only types return the names themselves as placeholder text, e.g. a linear
            // forward equation renders as y = m x + c.
            if (equation.EquationType == EquationType.FitEquation || equation.EquationType == EquationType.FitEquationInverse)
                return parameters;
            List<string> values = new List<string>();
            foreach (string parameter in parameters)
            {
                // Each name is looked up in the fit result in list order, so value i always fills
                // placeholder {i}.
                FitParameter fp = equation.FitResult.FitParameters.ByParameter(parameter);
                // One missing parameter aborts the whole list, so a partially filled equation is
                // never produced.
                if (fp == null)
                    return null;
                // Uses the current culture rather than the invariant one, so the text placed in
                // each mi element follows the running culture's number format.
                values.Add(fp.Value.Format(CultureInfo.CurrentCulture));
            }

            return values.ToArray();
        }

        /// <summary>
        /// Returns the template only. The caller must get the matching name list from
        /// GetParameterCollection, which selects its table by the same rule.
        /// </summary>
        private string GetEquationFormattingString(EquationContent equation)
        {
            // Any equation type other than these two forward types falls through to the inverse
            // table.
            if (equation.EquationType == EquationType.FitEquation || equation.EquationType == EquationType.FitEquationWithValues)
            { 
                return _equations[equation.Equation].Item1;
            }
            else
            {
                return _inverseEquations[equation.Equation].Item1;
            }
        }

        /// <summary>
        /// Selects the name list from the same table as GetEquationFormattingString. The two must
        /// stay in step, or placeholder indices would pair with the wrong names.
        /// </summary>
        private string GetParameterCollection(EquationContent equation)
        {
            // The default branch covers both inverse types. It reads the inverse table, which
            // GetMathMLString has already checked for the inverse types.
            switch (equation.EquationType)
            {
                case EquationType.FitEquation:
                case EquationType.FitEquationWithValues:
                    return _equations[equation.Equation].Item2;
                default:
                    return _inverseEquations[equation.Equation].Item2;
            }
        }

        /// <summary>Determines whether the specified equation is custom equation.</summary>
        /// <param name="equation">The equation.</param>
        /// <returns>
        ///   <c>true</c> if the specified equation is custom equation; otherwise, <c>false</c>.</returns>
        private bool IsCustomEquation(EquationContent equation)
            => _customEquations.ContainsKey(equation.Equation) && 
                equation.EquationType == EquationType.FitEquationWithValues;

        #endregion
    }
}
