/*
 * Maps best-fit score expressions to display names. It also decides whether a stored expression is
 * one of the predefined formulas or a custom one.
 */
namespace NormeRex.Data
{
    using System.Collections.Generic;
    using System.Linq;

    public static class BestFitScoreMethods
    {
        public const string CustomScoreMethodTypeKey = "Custom";

        /// <summary>
        /// Keys are the score expressions and values are the names shown; the "Custom" entry maps
        /// to itself.
        /// </summary>
        public static IReadOnlyDictionary<string, string> DefaultBestFitScoreMethodTypes =
            new Dictionary<string, string>
            {
                {"R²", "R²"},
                {"R²*AccuracyFactorLow(1)", "R² with Low-End Accuracy"},
                {"R²*AccuracyFactorHigh(1)", "R² with High-End Accuracy"},
                {"R²*AccuracyFactorLow(1)*AccuracyFactorHigh(1)", "R² with Low-End and High-End Accuracy"},
                {"1/SE", "1/Standard-Error"},
                {"1/P", "1/P-Value" },
                {"-AIC", "-AIC"},
                {"-AICc", "-AICc"},
                {"-BIC", "-BIC"},
                {"Custom", "Custom"},
            };

        public static string GetNameFromMethod(string method)
        {
            if (string.IsNullOrEmpty(method))
            {
                // Null or empty input returns the first key the dictionary enumerates. That is a
                // key rather than a display name.
                return DefaultBestFitScoreMethodTypes.First().Key;
            }

            // Any expression not listed, such as "R²*2", is named by the "Custom" key.
            return DefaultBestFitScoreMethodTypes.TryGetValue(method, out var name)
                ? name
                : CustomScoreMethodTypeKey;
        }

        public static bool GetIsDefaultCustomScoreMethod(string method)
        {
            // Returns true for null, empty, or any listed expression other than "Custom". For
            // example, "-AIC" gives true, while "Custom" and any unlisted expression give false.
            return string.IsNullOrEmpty(method) || (method.Equals(CustomScoreMethodTypeKey) == false &&
                                                    DefaultBestFitScoreMethodTypes.ContainsKey(method));
        }
    }
}
