/*
 * Builds the fit description for a curve fit on one transform by choosing a weight method and a
 * fit method. Each choice comes from a per-container override in the transform's multiplex
 * settings when that is enabled and set, and otherwise from the shared fit settings. A best-fit
 * method runs a search over the input data and takes the first scored result. A custom method
 * either names a built-in fit by factory name or supplies an expression. That expression has
 * analysis values and layout expressions substituted, gets default estimates for coefficients that
 * lack one, is syntax-checked and is serialized to JSON. Configuration problems raise
 * InvalidTransformConfigurationException, naming the transform by display name and 1-based
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits.BestFit;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Utility;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.Expressions;
using MethodEstimate = NormeRex.Data.Xml.MethodEstimate;
using PluginSaamMessageInfo = NormeRex.PlugIns.Saam.PluginSaamMessageInfo;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;

namespace BuildInfo
{
    /// <summary>
    /// All state is read-only and set by the constructor, and CreateFitInfo builds a new fit info
    /// on each call, so it can be called repeatedly.
    /// </summary>
    internal class CustomFitProvider
    {
        private const string CustomFitDisplayName = "Custom Fit";

        private readonly IAnalysisSaamService saamService;

        private readonly NormeRex.Analysis.Fitting.FitInfoParameters parameters;

        private readonly IContextualEvaluator evaluator;

        /// <summary>
        /// The saam service receives the notification raised when all best-fit scores are zero;
        /// passing null for any of the three arguments throws ArgumentNullException.
        /// </summary>
        public CustomFitProvider(IAnalysisSaamService saamService, NormeRex.Analysis.Fitting.FitInfoParameters parameters, IContextualEvaluator evaluator)
        {
            if (saamService == null) throw new ArgumentNullException("saamService");

            this.saamService = saamService;
            this.parameters = parameters ?? throw new ArgumentNullException("parameters");
            this.evaluator = evaluator ?? throw new ArgumentNullException("evaluator");
        }

        private IAnalysisSaamService SaamService => saamService;

        private NormeRex.Analysis.Fitting.FitInfoParameters Parameters => parameters;

        private IContextualEvaluator Evaluator => evaluator;

        public NormeRex.PlugIns.Fitting.IFitInfo CreateFitInfo()
        {
            // The weight method is set before the fit method is chosen, and a best-fit search
            // later replaces WeightMethodStr with the weight of its chosen result.
            var weightMethod = GetWeightMethod();

            var fitInfo = new NormeRex.Analysis.Fitting.FitInfo
            {
                WeightMethodStr = FitHelper.GetWeightMethodString(weightMethod),
                FitParameterConfidenceInterval = Parameters.Settings.FitParameterConfidenceInterval
            };
            var fitMethod = GetFitMethod();
            switch (fitMethod)
            {
                case FitMethod.BestFit:
                    ApplyBestFitSearch(fitInfo);
                    break;

                case FitMethod.Custom:
                    ApplyCustomFit(fitInfo);
                    break;

                // Any other method is a built-in fit, named by its qualified base name.
                default:
                    fitInfo.FitMethodString = FitHelper.GetFitBaseQualifiedName(fitMethod);
                    fitInfo.UsedFitMethod = fitMethod;
                    break;
            }

            return fitInfo;
        }

        private NormeRex.Data.Xml.CurveFitWeightMethod GetWeightMethod()
        {
            // The weight method and the fit method fall back separately, so a container that
            // specifies only the fit method still takes its weight method from the shared
            // settings.
            var multiplexSettingsContainer = GetMultiplexSettingsContainer();
            if (multiplexSettingsContainer == null || !multiplexSettingsContainer.WeightMethodSpecified)
                return Parameters.Settings.WeightMethod;

            return multiplexSettingsContainer.WeightMethod;
        }

        private FitMethod GetFitMethod()
        {
            var multiplexSettingsContainer = GetMultiplexSettingsContainer();
            if (multiplexSettingsContainer == null || !multiplexSettingsContainer.FitMethodSpecified)
                return Parameters.Settings.FitMethod;

            return multiplexSettingsContainer.FitMethod;
        }

        private MultiplexSettingsContainer GetMultiplexSettingsContainer()
        {
            if (Parameters.Settings.FitMethodPerContainer)
            {
                // Per-container settings come from the transform at ZTransformIndex, and only when
                // its settings cast to standard curve fit settings that hold multiplex settings. A
                // failed cast yields null, which sends callers to the shared settings.
                var standardCurveFitSettings = StandardCurveFitSettingsCast.AsStandardCurveFitSettings(Parameters.AnalysisData.MatrixTransformAnalysis.Transforms.Transform[Parameters.ZTransformIndex].Settings.Item);
                if (standardCurveFitSettings != null)
                {
                    var multiplexSettings = MultiplexSettingsCast.AsMultiplexSettings(standardCurveFitSettings.Item);
                    if (multiplexSettings != null)
                    {
                        // ElementAtOrDefault gives null when ZContainerIndex is past the end of
                        // the container list, for example index 3 with three containers, so an
                        // out-of-range container also falls back.
                        return multiplexSettings.Container.ElementAtOrDefault(Parameters.ZContainerIndex);
                    }
                }
            }

            return null;
        }

        private void ApplyBestFitSearch(NormeRex.Analysis.Fitting.FitInfo fitInfo)
        {
            var settings = Parameters.Settings;
            if (settings.BestFitSearch == null)
                throw new InvalidTransformConfigurationException("Best Fit Search is not valid. Fit method could not be detected.", TransformsInformation.DictionaryInfo[Parameters.TransformClassName].DisplayName, Parameters.ZTransformIndex + 1);

            // The search settings are copied so that overwriting ScoreMethod leaves the configured
            // object unchanged, and that unchanged object is the one stored in
            // fitInfo.BestFitSearch.
            var bestFitSearch = ModelExtensions.CopyReflectionObject<NormeRex.Data.Xml.BestFitSearch>(settings.BestFitSearch);
            // A score method type other than "Custom" replaces the score method; for "Custom" or a
            // null type the configured score method is kept.
            if (bestFitSearch.ScoreMethodType != null && !bestFitSearch.ScoreMethodType.Equals("Custom"))
                bestFitSearch.ScoreMethod = bestFitSearch.ScoreMethodType;

            // The search runs on the input curve data with no log transform on either axis. Its
            // results are materialized once, so the same array is both stored and used to pick the
            // fit.
            var array = new Search(ModelSerializer.Convert<NormeRex.Data.Xml.BestFitSearch, NormeRex.CurveFits.BestFit.BestFitSearch>(bestFitSearch, false)).Go(Parameters.CfData, LogTransform.LogType.None, LogTransform.LogType.None).ToArray();
            fitInfo.BestFitSearch = settings.BestFitSearch;
            fitInfo.BestFitResults = array;
            ApplyBestFitResults(fitInfo, array);
        }

        private void ApplyCustomExpression(NormeRex.Analysis.Fitting.FitInfo fitInfo)
        {
            var settings = Parameters.Settings;
            // The configured method is copied, so substitution and expansion leave it as
            // configured for later fits.
            var method = ModelExtensions.CopyReflectionObject<NormeRex.Data.Xml.Method>(settings.Method);
            // Analysis variables are substituted only when "tov" appears anywhere in the text,
            // case-insensitively. The expression is lowercased before substitution because
            // reference names are matched in lower case; the estimate names are lowercased with
            // it, so they still name its coefficients.
            if (ContainsTovReference(method.Expression))
            {
                method.Expression = ReplaceAnalysisVariables(method.Expression.ToLower(), Parameters.AnalysisOutputs);
                foreach (var estimate in method.Estimate ?? new MethodEstimate[0])
                {
                    if (estimate.Name != null)
                        estimate.Name = estimate.Name.ToLower();
                }
            }

            if (Evaluator != null)
                method.Expression = Evaluator.ExpandLayoutExpressions(method.Expression);

            var estimateArray = method.Estimate ?? new MethodEstimate[0];
            // Estimate expressions are handled apart from the method expression: they are
            // lowercased and substituted only when at least one of them mentions tov, and then
            // only those that do.
            if (estimateArray.Any(estimate => ContainsTovReference(estimate.Expression)))
            {
                var array = estimateArray;
                for (var i = 0; i < ArrayLengthHelper.GetLength(array); i++)
                {
                    var methodEstimate = array[i];
                    if (ContainsTovReference(methodEstimate.Expression))
                        methodEstimate.Expression = ReplaceAnalysisVariables(methodEstimate.Expression.ToLower(), Parameters.AnalysisOutputs);
                }
            }

            // This collects the coefficients of the final expression that no estimate names; a
            // coefficient stays in the list only when NotEqual holds against every estimate name.
            var list = UserDefinedEquation.Coefficients(method.Expression, true, false, true).Where(coefficient => estimateArray.All(estimate => StringInequalityCheck.NotEqual(estimate.Name, coefficient))).ToList();
            if (list.Any())
            {
                // Each unestimated coefficient gets a starting expression of "1" and is placed
                // before the configured estimates. For example, if the coefficients are a and b
                // and only a has an estimate, the result is b = 1 followed by a.
                var list2 = list.Select(coefficient => new MethodEstimate { Name = coefficient, Expression = "1" }).ToList();
                list2.AddRange(estimateArray.ToList());
                estimateArray = list2.ToArray();
            }

            method.Estimate = estimateArray;
            // The check runs after all substitutions and estimate additions, so it sees exactly
            // the expression that is serialized.
            CheckExpressionSyntax(method);

            var fitMethodString = FitHelper.BuildJson(method);
            fitInfo.FitMethodString = fitMethodString;
            // An empty or missing display name falls back to "Custom Fit".
            fitInfo.FitMethodDisplayName = string.IsNullOrEmpty(method.DisplayName) ? CustomFitDisplayName : method.DisplayName;
        }

        private void ApplyBestFitResults(NormeRex.Analysis.Fitting.FitInfo fitInfo, IReadOnlyList<ScoredFitResult> results)
        {
            // An empty result list means no method could be fitted, and this is reported as a
            // configuration error rather than replaced by a default.
            if (!results.Any())
                throw new InvalidTransformConfigurationException("Best Fit Search could not detect valid fit method.", TransformsInformation.DictionaryInfo[Parameters.TransformClassName].DisplayName, Parameters.ZTransformIndex + 1);

            var settings = Parameters.Settings;
            // The first result is taken as the best, so the order of the search results decides
            // the chosen fit.
            var bestResult = results.First();
            fitInfo.WeightMethodStr = bestResult.Weight;
            // Scores with a magnitude below double.Epsilon count as zero. When every result scores
            // zero the fit still proceeds with the first result, and the user is only notified.
            if (results.All(result => Math.Abs(result.Score) < double.Epsilon))
                ShowAllFitsScoredZero(settings, bestResult);

            SetFitMethodFromResult(fitInfo, bestResult);
            fitInfo.EquationInverse = bestResult.Method.Inverse;
        }

        private void SetFitMethodFromResult(NormeRex.Analysis.Fitting.FitInfo fitInfo, ScoredFitResult bestResult)
        {
            // A result without a factory name is an expression-based method; it is converted to
            // the XML method model and serialized like a custom expression, and this branch does
            // not set UsedFitMethod.
            if (string.IsNullOrEmpty(bestResult.Method.FactoryName))
            {
                var fitMethodString = FitHelper.BuildJson(ModelSerializer.Convert<NormeRex.CurveFits.BestFit.Method, NormeRex.Data.Xml.Method>(bestResult.Method, false));
                fitInfo.FitMethodString = fitMethodString;
                fitInfo.FitMethodDisplayName = bestResult.MethodDisplayName;
            }
            else
            {
                // A named factory is a built-in fit, and the fit method value is derived from that
                // name.
                fitInfo.FitMethodString = bestResult.Method.FactoryName;
                fitInfo.UsedFitMethod = FitHelper.GetFitMethodFromFactoryStringMethod(fitInfo.FitMethodString);
            }
        }

        private void ShowAllFitsScoredZero(IFitSettings settings, ScoredFitResult bestResult)
        {
            // The eleven parts form one message: the transform's 1-based position and display
            // name, the score method name with its method in brackets, then on a new line the
            // factory name of the fit that was used.
            var parts = StringArrayFactory.CreateArray(11);
            parts[0] = string.Format("When searching for the best fit (in transform {0}, ", Parameters.ZTransformIndex + 1);
            parts[1] = TransformsInformation.DictionaryInfo[Parameters.TransformClassName].DisplayName;
            parts[2] = ") all fits scored zero. The scoring method is: ";
            parts[3] = settings.BestFitSearch.ScoreMethodName;
            parts[4] = " (";
            parts[5] = settings.BestFitSearch.ScoreMethod;
            parts[6] = ").";
            parts[7] = Environment.NewLine;
            parts[8] = "The default fit method ";
            parts[9] = bestResult.Method.FactoryName;
            parts[10] = " has been used.";
            var messageStr = StringJoiner.Join(parts);

            // The message is raised under the BestFitScoreAllZero notification with the default
            // message type.
            SaamService.ShowSaam(new PluginSaamMessageInfo(MtaKnownNotifications.BestFitScoreAllZero, messageStr, default(SaamMessageType), true, true, ""));
        }

        private void ApplyCustomFit(NormeRex.Analysis.Fitting.FitInfo fitInfo)
        {
            var settings = Parameters.Settings;
            // Validation comes first so that a null method cannot reach the FactoryName check
            // below.
            ValidateCustomMethod();
            // A factory name takes precedence, so the expression is ignored whenever a factory
            // name is set.
            if (string.IsNullOrEmpty(settings.Method.FactoryName))
            {
                ApplyCustomExpression(fitInfo);
                return;
            }

            fitInfo.FitMethodString = settings.Method.FactoryName;
            fitInfo.UsedFitMethod = FitHelper.GetFitMethodFromFactoryStringMethod(fitInfo.FitMethodString);
        }

        private bool ContainsTovReference(string expression)
        {
            // Matching is a case-insensitive substring test, so for example "ToV1 * x" matches.
            return expression.ToLower().Contains("tov");
        }

        private void ValidateCustomMethod()
        {
            if (Parameters.Settings.Method == null)
                throw new InvalidTransformConfigurationException("Custom fit method is not valid. Fit method could not be detected.", TransformsInformation.DictionaryInfo[Parameters.TransformClassName].DisplayName, Parameters.ZTransformIndex + 1);

            // A method with a factory name needs no expression.
            if (!string.IsNullOrEmpty(Parameters.Settings.Method.FactoryName))
                return;

            if (string.IsNullOrEmpty(Parameters.Settings.Method.Expression))
                throw new InvalidTransformConfigurationException("Custom Fit Expression is not valid.", TransformsInformation.DictionaryInfo[Parameters.TransformClassName].DisplayName, Parameters.ZTransformIndex + 1);
        }

        private void CheckExpressionSyntax(NormeRex.Data.Xml.Method method)
        {
            if (!HasBalancedBrackets(method.Expression))
                throw new InvalidTransformConfigurationException("There is error in Custom Fit Expression: Missed bracket.", TransformsInformation.DictionaryInfo[Parameters.TransformClassName].DisplayName, Parameters.ZTransformIndex + 1);

            // The syntax check runs under the invariant culture so that number parsing does not
            // depend on the user's locale, and the previous culture is restored before any error
            // is reported.
            var currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            var text = UserDefinedEquation.SyntaxCheck(method.Expression, true, true, ParameterPairsHolder.ParameterPairs);
            System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
            // A non-empty result from SyntaxCheck is the error text, and it is appended to the
            // thrown message.
            if (!string.IsNullOrEmpty(text))
                throw new InvalidTransformConfigurationException(StringConcatenator.Concatenate("There is error in Custom Fit Expression: ", text), TransformsInformation.DictionaryInfo[Parameters.TransformClassName].DisplayName, Parameters.ZTransformIndex + 1);
        }

        private static bool HasBalancedBrackets(string expression)
        {
            // Counts open round brackets: a closing bracket with none open fails at once, and any
            // bracket left open at the end also fails. For "(a))" the second ')' finds the count
            // at zero and returns false; for "((a)" the count ends at 1.
            var num = 0;
            var text = expression;
            foreach (var c in text)
            {
                switch (c)
                {
                    case '(':
                        num++;
                        continue;

                    case ')':
                        if (num <= 0)
                            return false;

                        num--;
                        break;
                }
            }

            return num == 0;
        }

        /// <summary>
        /// Each matching reference name is replaced everywhere by its value to 8 significant
        /// figures in invariant culture. Longer names are replaced first, so a name that is part
        /// of a longer name cannot change that name before it is matched.
        /// </summary>
        private static string ReplaceAnalysisVariables(string expression, AnalysisOutputs analysisOutputs)
        {
            // The Where filter is evaluated lazily against the captured expression variable, so
            // each later name is tested against the text after earlier replacements.
            foreach (var analysisVariable in analysisOutputs.AnalysisVariables.OrderByDescending(variable => variable.ReferenceName.Length).Where(variable => expression.Contains(variable.ReferenceName.ToLower())))
            {
                expression = expression.Replace(analysisVariable.ReferenceName.ToLower(), DoubleFormattingTypes.SignificantFigures(analysisVariable.Value, 8, CultureHolder.InvariantCulture));
            }

            return expression;
        }
    }
}
