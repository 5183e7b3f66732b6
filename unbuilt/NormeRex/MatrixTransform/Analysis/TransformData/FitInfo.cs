/*
 * Works out which curve-fit method and weighting a transform uses, from its runtime-typed
 * settings. GetFitMethodString fills the properties with the result: a method string (factory name
 * or JSON model), an optional enum, a display name and the inverse equation. Best fit runs a
 * search over the curve data and keeps the first result. A user-defined function has "tov"
 * references replaced by output values and missing estimates defaulted before its expression is
 * checked. Other methods map straight to their string. Bad configuration throws
 * InvalidTransformConfigurationException carrying the transform's display name and 1-based number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Utility;
using NormeRex.Data;
using NormeRex.Data.AuditTrails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.ProcessorData;
using NormeRex.PlugIns;
using FitMethod = NormeRex.Data.Xml.FitMethod;
using Search = NormeRex.CurveFits.BestFit.Search;

namespace NormeRex.MatrixTransform.Analysis.TransformData
{
    internal class FitInfo
    {
        private string _fitMethodDisplayName;

        internal string FitMethodStr { get; set; }
        internal FitMethod? UsedFitMethod { get; set; }
        internal string WeightMethodStr { get; set; }
        /// <summary>
        /// When no display name has been set, or it was set to null or empty, the getter derives
        /// one from FitMethodStr by spacing its capital letters. Assigning an empty string
        /// therefore brings the fallback back.
        /// </summary>
        internal string FitMethodDisplayName
        {
            get
            {
                return string.IsNullOrEmpty(_fitMethodDisplayName)
                           ? FormatHelper.AddSpacingBeforeCapitalLetters(FitMethodStr)
                           : _fitMethodDisplayName;
            }
            set { _fitMethodDisplayName = value; }
        }

        /// <summary>
        /// Only the best-fit branch sets this, to the full search result list, so it stays null for
        /// any other fit method.
        /// </summary>
        public List<CurveFits.BestFit.ScoredFitResult> BestFitResults { get; set; }

        public BestFitSearch BestFitSearch { get; set; }

        /// <summary>
        /// Recomputed from WeightMethodStr on every read, so changing the string changes this value
        /// too.
        /// </summary>
        internal CurveFitWeightMethod WeightMethod { get { return CurveFitHelper.GetWeightMethod(WeightMethodStr); } }

        public string EquationInverse { get; set; }

        /// <summary>
        /// settings is dynamic, so its members are resolved at runtime and a missing member only
        /// fails when reached. tIndex is zero-based and is reported as tIndex + 1. The
        /// custom-function path rewrites settings.Method.Expression and settings.Method.Estimate in
        /// place.
        /// </summary>
        internal void GetFitMethodString(IProcessorData analysisData, CurveFitData cfData, dynamic settings, int tIndex,
                                         TransformOutputData transformOutputData, ClassName transformClassName)
        {

            // The weight from settings is applied first. In the best-fit branch the winning search
            // result's weight then overwrites it.
            if (settings.WeightMethodSpecified && settings.WeightMethod != CurveFitWeightMethod.Undefined)
            {
                WeightMethodStr = CurveFitHelper.GetWeightMethodString(settings.WeightMethod);
            }
            if (settings.FitMethod == FitMethod.BestFit)
            {
                if (settings.BestFitSearch == null)
                {
                    throw new InvalidTransformConfigurationException("Best Fit Search is not valid. Fit method could not be detected.")
                    {
                        TransformName = TransformsInformation.DictionaryInfo[transformClassName].DisplayName,
                        TransformNumber = tIndex + 1
                    };
                }

                // The configured search is converted into the CurveFits search type before
                // running. Both log types are passed as Undefined.
                var search = new Search(NormeRexObjectSerializer.Convert<BestFitSearch, CurveFits.BestFit.BestFitSearch>(settings.BestFitSearch));
                var searchResults = search.Go(cfData, CurveFits.Data.LogTransform.LogType.Undefined, CurveFits.Data.LogTransform.LogType.Undefined).ToList();
                BestFitSearch = settings.BestFitSearch;
                BestFitResults = searchResults;

                if (searchResults.Any())
                {
                    // The first result is taken as the chosen fit, so the order that Go returns
                    // decides the winner.
                    var searchResult = searchResults.First();

                    WeightMethodStr = searchResult.Weight;

                    // Even when every score is zero, the first result is still used. The message
                    // logged through the logger states this.
                    if (searchResults.All(x => x.Score == 0))
                    {
                        var message =
                            string.Format(
                                "When searching for the best fit (in transform {0}, {1}) all fits scored zero. ",
                                tIndex + 1, TransformsInformation.DictionaryInfo[transformClassName].DisplayName);
                        message += string.Format("The scoring method is: {0} ({1}).", settings.BestFitSearch.ScoreMethodName, settings.BestFitSearch.ScoreMethod);
                        message += Environment.NewLine;
                        message += string.Format("The default fit method {0} has been used.", searchResult.Method.FactoryName);
                        analysisData.Logger.ShowSaam(PluginSaamMessageInfo.BestFitScoreAllZero, message);
                    }
                    // An empty factory name marks a non-factory method. It is converted and stored
                    // as JSON with the result's own display name, and UsedFitMethod is left
                    // unchanged.
                    if (string.IsNullOrEmpty(searchResult.Method.FactoryName))
                    {
                        var fitMethod = CurveFitHelper.BuildJson(
                            NormeRexObjectSerializer.Convert<CurveFits.BestFit.Method, Method>(searchResult.Method, false));
                        FitMethodStr = fitMethod;
                        FitMethodDisplayName = searchResult.MethodDisplayName;
                    }
                    else
                    {
                        FitMethodStr = searchResult.Method.FactoryName;
                        UsedFitMethod = CurveFitHelper.GetFitMethodFromFactoryStringMethod(FitMethodStr);
                    }
                    EquationInverse = searchResult.Method.Inverse;

                }
                else
                {
                    // A search that returns no results is treated as a configuration error, not a
                    // fall back to a default.
                    throw new InvalidTransformConfigurationException(
                        "Best Fit Search could not detect valid fit method.")
                    {
                        TransformName = TransformsInformation.DictionaryInfo[transformClassName].DisplayName,
                        TransformNumber = tIndex + 1
                    };
                }
            }
            else if (settings.FitMethod == FitMethod.UserDefinedFunction)
            {
                if (settings.Method == null)
                {
                    throw new InvalidTransformConfigurationException("Custom fit method is not valid. Fit method could not be detected.")
                    {
                        TransformName = TransformsInformation.DictionaryInfo[transformClassName].DisplayName,
                        TransformNumber = tIndex + 1
                    };
                }
                // A non-empty FactoryName selects a built-in method and skips all the expression
                // handling below.
                if (string.IsNullOrEmpty(settings.Method.FactoryName))
                {
                    if (string.IsNullOrEmpty(settings.Method.Expression))
                    {
                        throw new InvalidTransformConfigurationException("Custom Fit Expression is not valid.")
                        {
                            TransformName = TransformsInformation.DictionaryInfo[transformClassName].DisplayName,
                            TransformNumber = tIndex + 1
                        };
                    }

                    // The match ignores case, but the whole expression is stored lowercased.
                    // Estimate names are lowercased too, so they still equal the coefficient names
                    // compared at the estimateNames step. That comparison is case-sensitive.
                    if (settings.Method.Expression.ToLower().Contains("tov"))
                    {
                        settings.Method.Expression = ReplaceTovToValue(settings.Method.Expression.ToLower(), transformOutputData);
                        foreach (MethodEstimate estimate in (settings.Method.Estimate ?? new MethodEstimate[0]))
                        {
                            if (estimate.Name != null)
                                estimate.Name = estimate.Name.ToLower();
                        }
                    }

                    // A null Estimate array counts as empty, so the steps below can enumerate it
                    // without null checks.
                    MethodEstimate[] estimates = (settings.Method.Estimate ?? new MethodEstimate[0]);
                    // Only estimates whose expression mentions "tov" are rewritten, and only those
                    // are lowercased. The others keep their original text.
                    if (estimates.Any(estimate => estimate.Expression.ToLower().Contains("tov")))
                    {
                        foreach (var estimate in estimates)
                        {
                            var expression = estimate.Expression.ToLower();
                            if (expression.Contains("tov"))
                            {
                                estimate.Expression = ReplaceTovToValue(expression, transformOutputData);
                            }                        
                        }
                    }

                    // Collects coefficients of the expression that have no estimate with exactly
                    // the same name. If the coefficients are a and b and only a has an estimate,
                    // this yields b.
                    var estimateNames =
                        ((IEnumerable<string>)UserDefinedEquation.Coefficients(settings.Method.Expression)).Where(
                            x => estimates.All(e => e.Name != x)).ToList();

                    if (estimateNames.Any())
                    {
                        // Each missing coefficient gets a starting estimate of "1". These defaults
                        // come before the supplied estimates in the final array.
                        var defaultEstimates =
                            estimateNames.Select(x => new MethodEstimate() { Name = x, Expression = "1" }).ToList();
                        defaultEstimates.AddRange(estimates.ToList());
                        estimates = defaultEstimates.ToArray();
                    }

                    settings.Method.Estimate = estimates;

                    // Validation runs after the tov substitution, so the expression being checked
                    // is the one with values filled in.
                    ValidateCustomFitExpression(settings, tIndex, transformClassName);

                    var	model = settings.Method;
                    FitMethodStr = CurveFitHelper.BuildJson(model);

                    // A model without its own display name is shown as "Custom Fit".
                    FitMethodDisplayName = string.IsNullOrEmpty(model.DisplayName) ? "Custom Fit" : model.DisplayName;
                    // Returning here leaves UsedFitMethod untouched, since a custom expression has
                    // no matching enum value.
                    return;
                }

                FitMethodStr = settings.Method.FactoryName;
                UsedFitMethod = CurveFitHelper.GetFitMethodFromFactoryStringMethod(FitMethodStr);
            }
            else
            {
                // Every other enum value maps directly to its method string and is recorded as the
                // used method.
                FitMethodStr = CurveFitHelper.GetFitMethodString(settings.FitMethod);
                UsedFitMethod = settings.FitMethod;
            }
        }

        private static void ValidateCustomFitExpression(dynamic settings, int tIndex, ClassName transformClassName)
        {
            if (!ValidateExpressionBracket(settings.Method.Expression))
            {
                throw new InvalidTransformConfigurationException("There is error in Custom Fit Expression: Missed bracket.")
                {
                    TransformName = TransformsInformation.DictionaryInfo[transformClassName].DisplayName,
                    TransformNumber = tIndex + 1
                };
            }
            string errorMessage = string.Empty;

            // The syntax check runs under the invariant culture, so numbers in the expression are
            // read with '.' as the decimal separator. The previous culture is put back afterwards.
            CultureInfo prevCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            errorMessage = UserDefinedEquation.SyntaxCheck(settings.Method.Expression);
            Thread.CurrentThread.CurrentCulture = prevCulture;
            if (!string.IsNullOrEmpty(errorMessage))
            {
                throw new InvalidTransformConfigurationException(string.Format(
                                                             "There is error in Custom Fit Expression: {0}",
                                                             errorMessage
                                                             ))
                {
                    TransformName = TransformsInformation.DictionaryInfo[transformClassName].DisplayName,
                    TransformNumber = tIndex + 1
                };
            }
        }

        /// <summary>
        /// Counts only round brackets. A ')' with no open '(' fails at once, and any '(' still open
        /// at the end fails. "(a))" fails at the third character; "((a)" ends with count 1 and
        /// fails.
        /// </summary>
        private static bool ValidateExpressionBracket(string methodExpression)
        {
            var count = 0;
            foreach (var c in methodExpression)
            {
                switch (c)
                {
                    case ('('):
                        count++;
                        break;
                    case (')'):
                        if (count > 0)
                            count--;
                        else
                            return false;
                        break;
                }
            }
            return (count == 0);
        }

        private static string ReplaceTovToValue(string expression, TransformOutputData transformOutputData)
        {
            // The caller has already lowercased the expression, so each reference name is
            // lowercased before matching. Each match is replaced with its value passed through
            // SignificantFigures(8).
            foreach (var item in transformOutputData.TransformOutputVariables.OrderByDescending(v => v.ReferenceName.Length))
            {
                // Names are matched as plain substrings, longest first, so a reference name
                // contained in a longer one cannot replace part of that longer name.
                if (expression.Contains(item.ReferenceName.ToLower()))
                {
                    expression = expression.Replace(item.ReferenceName.ToLower(), item.Value.SignificantFigures(8));
                }
            }
            return expression;
        }
    }
}
