using System;
using System.IO;
using NormeRex.Analysis.Expressions;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Model.Helpers;
using NormeRex.Desktop.Shared;

namespace App.ChartReports
{
    /// <summary>
    /// Produces random evaluations for demonstration purposes; every fifth evaluation fails.
    /// </summary>
    internal class RandomDataEvaluator
    {
        /// <summary>
        /// Evaluates the specified entry with a random value.
        /// </summary>
        /// <param name="protectedFilePath">The protected file path.</param>
        /// <param name="expression">The expression to evaluate.</param>
        /// <param name="lastWriteTime">The last write time of the file.</param>
        /// <param name="isCurrent">Determines whether this entry is the "current" protocol result (mostly used for UI).</param>
        /// <returns></returns>
        public static EvaluationResult EvaluateRandomData(string protectedFilePath, string expression,
                                                          DateTime lastWriteTime, bool isCurrent = false)
        {
            string fileName = Path.GetFileNameWithoutExtension(protectedFilePath);

            // UIRF-934: Demonstrate "sometimes failing quality control report entries."
            if (++m_debug_id % pass_1_out_of_5 == (pass_1_out_of_5 -1))
            {
                return EvaluationResult.CreateFailure(fileName, lastWriteTime, "Failed to evaluate data.", isCurrent);
            }

            double evaluation = MOCK_Evaluate();

            // A null format is passed, so demonstration values are always shown as Fixed with 6
            // digits.
            return EvaluationResult.CreateSuccess(fileName, evaluation, lastWriteTime, null, isCurrent);
        }

        /// <summary>
        /// One evaluation out of this many fails.
        /// </summary>
        private const int pass_1_out_of_5 = 5;

        /// <summary>
        /// The debug run id, for which we count the number of successive evaluations.
        /// </summary>
        private static int m_debug_id = 0;


        /// <summary>
        /// Gets a random number for demonstration purposes.
        /// </summary>
        /// <value>
        /// The random.
        /// </value>
        private static readonly Random random = new Random();

        /// <summary>
        /// Used to generate a meaningless value between 1 and 2.
        /// </summary>
        /// <returns></returns>
        private static double MOCK_Evaluate()
        {
            // NextDouble is in [0, 1), so the result is in [1, 2): for example, 0.25 gives 1.25.
            return random.NextDouble() * (2 - 1) + (1);
        }
    }
}
