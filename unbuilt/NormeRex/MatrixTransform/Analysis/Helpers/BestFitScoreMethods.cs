/*
 * Maps a best-fit scoring expression to a display name for reports. The expressions are plain R²,
 * R² times low-end or high-end accuracy factors, or the reciprocal of standard error, p-value,
 * AIC, AICc or BIC.
 */
namespace NormeRex.MatrixTransform.Analysis.Helpers
{
    internal static class BestFitScoreMethods
    {
        public static string GetNameFromMethod(string method)
        {
            switch (method)
            {
                case "R²":
                    return "R²";

                case "R²*AccuracyFactorLow(1)":
                    return "R² with Low-End Accuracy";

                case "R²*AccuracyFactorHigh(1)":
                    return "R² with High-End Accuracy";

                case "R²*AccuracyFactorLow(1)*AccuracyFactorHigh(1)":
                    return "R² with Low-End and High-End Accuracy";

                case "1/SE":
                    return "1/Standard-Error";

                case "1/P":
                    return "1/P-Value";

                case "1/AIC":
                    return "1/AIC";

                case "1/AICc":
                    return "1/AICc";

                case "1/BIC":
                    return "1/BIC";

                // A string that is not an exact match falls to Custom, including one that differs
                // only in spacing. A null method also takes this branch.
                default:
                    return "Custom";
            }
        }
    }
}
