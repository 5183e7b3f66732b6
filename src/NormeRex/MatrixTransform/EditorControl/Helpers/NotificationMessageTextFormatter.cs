using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace NormeRex.MatrixTransform.EditorControl.Helpers
{
    /// <summary>
    /// Instantiates <see cref="Run"/> collections for warning messages displayed in the notification panel.
    /// </summary>
    internal static partial class NotificationMessageTextFormatter
    {
        /// <summary>
        /// Generates warning text for display on remove of a transform, used by another transform.
        /// </summary>
        /// <param name="selectedTransformName">Name of the selected transform.</param>
        /// <param name="dependsOnTransformName">Name of the transform that depends on the output of the selected transform.</param>
        /// <returns></returns>
        public static List<Run> GenerateWarningTransformMatrixUsedOnTransformRemove(string selectedTransformName, string dependsOnTransformName)
        {
            // The trailing spaces in each Run are the word separators, because the runs are
            // concatenated with nothing between them.
            List<Run> itemUsedMatrixDescription = new List<Run>()
            {
                new Run("the "),
                new Run(dependsOnTransformName + " "){FontWeight = FontWeights.Bold},
                new Run("transform. ")
            };

            List<Run> adviceToModifyItemUsedMatrix = new List<Run>()
            {
                new Run("input settings of the "),
                new Run(dependsOnTransformName + " "){FontWeight = FontWeights.Bold}
            };

            // Uses the default of referring to the transform's output.
            return GenerateWarningOnTransformRemove(selectedTransformName, itemUsedMatrixDescription,
                adviceToModifyItemUsedMatrix);
        }

        /// <summary>
        /// Generates warning text for display on remove of a transform, used as target output of an evaluation results table.
        /// </summary>
        /// <param name="selectedTransformName">Name of the selected transform.</param>
        /// <param name="evaluationTableIdUsedMatrix">The evaluation table identifier used matrix.</param>
        /// <param name="usedMatrixName">Name of the used matrix.</param>
        /// <returns></returns>
        public static List<Run> GenerateWarningTransformUsedByEvaluation(string selectedTransformName, string evaluationTableIdUsedMatrix, string usedMatrixName)
        {
            // The item type "evaluation" yields "an evaluation" and "evaluations" through the
            // article and plural helpers.
            return GenerateWarningTransformUsed(selectedTransformName, evaluationTableIdUsedMatrix, "evaluation",
                "evaluation table", usedMatrixName);
        }

        /// <summary>
        /// Generates warning text for display on remove of a transform, used as target output of a validation results table.
        /// </summary>
        /// <param name="selectedTransformName">Name of the selected transform.</param>
        /// <param name="validationTableIdUsedMatrix">The validation table identifier used matrix.</param>
        /// <param name="usedMatrixName">Name of the used matrix.</param>
        /// <returns></returns>
        public static List<Run> GenerateWarningTransformUsedByValidation(string selectedTransformName, string validationTableIdUsedMatrix, string usedMatrixName)
        {
            // Validation and advice both describe their items as conditions, so they differ only
            // in the table type.
            return GenerateWarningTransformUsed(selectedTransformName, validationTableIdUsedMatrix, "condition",
                "validation table", usedMatrixName);
        }

        /// <summary>
        /// Generates warning text for display on remove of a transform, used as target output of an advice results table.
        /// </summary>
        /// <param name="selectedTransformName">Name of the selected transform.</param>
        /// <param name="adviceTableIdUsedMatrix">The advice table identifier used matrix.</param>
        /// <param name="usedMatrixName">Name of the used matrix.</param>
        /// <returns></returns>
        public static List<Run> GenerateWarningTransformUsedByAdvice(string selectedTransformName, string adviceTableIdUsedMatrix, string usedMatrixName)
        {
            return GenerateWarningTransformUsed(selectedTransformName, adviceTableIdUsedMatrix, "condition",
                "advice table", usedMatrixName);
        }

        /// <summary>
        /// Generates warning text for display on remove of a transform, used as target output of an matrix view element.
        /// </summary>
        /// <param name="selectedTransformName">Name of the selected transform.</param>
        /// <param name="matrixViewIdUsedMatrix">The matrix view identifier used matrix.</param>
        /// <param name="usedMatrixName">Name of the used matrix.</param>
        /// <returns></returns>
        public static List<Run> GenerateWarningTransformUsedByMatrixView(string selectedTransformName, string matrixViewIdUsedMatrix, string usedMatrixName)
        {
            // Report elements use "property" as the item type, pluralised to "properties".
            return GenerateWarningTransformUsed(selectedTransformName, matrixViewIdUsedMatrix, "property",
                "matrix view", usedMatrixName);
        }

        /// <summary>
        /// Generates warning text for display on remove of a transform, used as target output of an histogram element.
        /// </summary>
        /// <param name="selectedTransformName">Name of the selected transform.</param>
        /// <param name="histogramIdUsedMatrix">The histogram identifier used matrix.</param>
        /// <param name="usedMatrixName">Name of the used matrix.</param>
        /// <returns></returns>
        public static List<Run> GenerateWarningTransformUsedByHistogram(string selectedTransformName, string histogramIdUsedMatrix, string usedMatrixName)
        {
            return GenerateWarningTransformUsed(selectedTransformName, histogramIdUsedMatrix, "property",
                "histogram", usedMatrixName);
        }

        /// <summary>
        /// Generates warning text for display on remove of a transform, used as target output of an scatter plot XY element.
        /// </summary>
        /// <param name="selectedTransformName">Name of the selected transform.</param>
        /// <param name="scatterPlotXYIdUsedMatrix">The scatter plot XY identifier used matrix.</param>
        /// <param name="usedMatrixName">Name of the used matrix.</param>
        /// <returns></returns>
        public static List<Run> GenerateWarningTransformUsedByScatterPlotXY(string selectedTransformName, string scatterPlotXYIdUsedMatrix, string usedMatrixName)
        {
            return GenerateWarningTransformUsed(selectedTransformName, scatterPlotXYIdUsedMatrix, "property",
                "scatter plot XY", usedMatrixName);
        }

        /// <summary>
        /// Generates warning text for display on remove of a transform, used as target output of an transformation element.
        /// </summary>
        /// <param name="selectedTransformName">Name of the selected transform.</param>
        /// <param name="transformConfigurationId">The transformation identifier used matrix.</param>
        /// <returns></returns>
        public static List<Run> GenerateWarningTransformUsedByTransformConfiguration(string selectedTransformName, string transformConfigurationId)
        {
            // The overload without a matrix name words the message as the transform being in use
            // rather than its output being used.
            return GenerateWarningTransformUsed(selectedTransformName, transformConfigurationId, "property",
                "transform configuration");
        }

        /// <summary>
        /// Generates warning text for display on save of a transform, where the output matrix is empty.
        /// </summary>
        /// <returns></returns>
        public static List<Run> GenerateErrorOutputMatrixNameEmpty()
        {
            // Opaque pure red, bold, unlike the other messages, which use default colours.
            Run text1 = new Run("Please provide a name for the output matrix.")
            {
                Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0)),
                FontWeight = FontWeights.Bold
            };

            return new List<Run>() { text1 };
        }

        /// <summary>
        /// Generates warning text for display on remove of a report (element or item), used by a specific evaluation table.
        /// </summary>
        /// <param name="evaluationTableId">The evaluation table identifier.</param>
        /// <returns></returns>
        public static IEnumerable<Run> GenerateWarningReportOnEvaluationTableRemove(string evaluationTableId)
        {
            return GenerateWarningOnReportRemove(evaluationTableId, "Evaluation");
        }

        /// <summary>
        /// Generates warning text for display on remove of a report (element or item), used by a specific validation table.
        /// </summary>
        /// <param name="validationTableId">The validation table identifier.</param>
        /// <returns></returns>
        public static IEnumerable<Run> GenerateWarningReportOnValidationTableRemove(string validationTableId)
        {
            return GenerateWarningOnReportRemove(validationTableId, "Validation");
        }

        /// <summary>
        /// Generates warning text for display on remove of a report (element or item), used by a specific advice table.
        /// </summary>
        /// <param name="adviceTableId">The advice table identifier.</param>
        /// <returns></returns>
        public static IEnumerable<Run> GenerateWarningReportOnAdviceTableRemove(string adviceTableId)
        {
            return GenerateWarningOnReportRemove(adviceTableId, "Advice");
        }

        /// <summary>
        /// Generates the warning text of the report element not configured
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<Run> GenerateWarningReportsOnNull()
        {

            // A single plain run with no bold parts.
            Run text1 = new Run("There are no report elements configured. " +
                "Please add at least one report element so that a report can be created on calculation.");

            return new List<Run> { text1 };
        }

        #region Helper Methods

        /// <summary>
        /// Generates warning text for display on remove of a transform, when an item type (property, condition) is set as output.
        /// </summary>
        /// <param name="selectedTransformName">Name of the selected transform.</param>
        /// <param name="tableId">The table identifier (name of the matrix view element, histogram element, evaluation, validation list, etc).</param>
        /// <param name="itemType">Description of the type of item ("evaluation" for evaluation, "condition" for validation and advice, 
        /// or, "property" for matrix view, histogram, scatter plot XY and transform configuration).</param>
        /// <param name="tableType">The name of the table used ("evaluation table" for evaluation, "validation table" for validation, 
        /// "advice table" for an advice element, or, name of the element type - "matrix view", "histogram", or "scatter plot XY" for 
        /// the others which are elements too).</param>
        /// <returns></returns>
        private static List<Run> GenerateWarningTransformUsed(string selectedTransformName, string tableId, string itemType, string tableType)
        {
            // The ". " run completes the "used by ..." sentence before the advice sentence starts.
            List<Run> itemUsedMatrixDescription = new List<Run>()
            {                
                new Run(AddArticleForWord(itemType) + " in the " + tableType + " "),
                new Run(tableId){FontWeight = FontWeights.Bold},
                new Run(". ")
            };

            // Without a matrix name the advice ends at the table, with no "that use the ..."
            // clause.
            List<Run> adviceToModifyItemUsedMatrix = new List<Run>()
            {
                new Run(ConvertWordToPluralForm(itemType) + " in this " + tableType + " ")
            };

            // Passing false switches the wording to "it is in use".
            return GenerateWarningOnTransformRemove(selectedTransformName, itemUsedMatrixDescription, adviceToModifyItemUsedMatrix, false);
        }

        /// <summary>
        /// Generates warning text for display on remove of a transform, when an item type (property, condition) is set as output and is part of the used matrix.
        /// </summary>
        /// <param name="selectedTransformName">Name of the selected transform.</param>
        /// <param name="tableId">The table identifier (name of the matrix view element, histogram element, evaluation, validation list, etc)</param>
        /// <param name="itemType">Description of the type of item ("evaluation" for evaluation, "condition" for validation and advice, 
        /// or, "property" for matrix view, histogram and scatter plot XY).</param>
        /// <param name="tableType">The name of the table used ("evaluation table" for evaluation, "validation table" for validation, 
        /// "advice table" for an advice element, or, name of the element type - "matrix view", "histogram", or "scatter plot XY" for 
        /// the others which are elements too).</param>
        /// <param name="matrixName">Name of the used matrix.</param>
        /// <returns></returns>
        private static List<Run> GenerateWarningTransformUsed(string selectedTransformName, string tableId, string itemType, string tableType, string matrixName)
        {
            List<Run> itemUsedMatrixDescription = new List<Run>()
            {
                new Run(AddArticleForWord(itemType) + " in the " + tableType + " "),
                new Run(tableId) { FontWeight = FontWeights.Bold },
                new Run(". ")
            };

            // The bold matrix name narrows the advice to the items that use that matrix.
            List<Run> adviceToModifyItemUsedMatrix = new List<Run>()
            {
                new Run(ConvertWordToPluralForm(itemType) + " in this " + tableType + " that use the "),
                new Run(matrixName + " ") { FontWeight = FontWeights.Bold },
                new Run("data ")
            };

            return GenerateWarningOnTransformRemove(selectedTransformName, itemUsedMatrixDescription, adviceToModifyItemUsedMatrix);
        }

        /// <summary>
        /// Generates warning text for display on remove of a transform, when a specific item type it set as output.
        /// </summary>
        /// <param name="selectedTransformName">Name of the selected transform.</param>
        /// <param name="itemUsedMatrixDescription">Generic text to describe where output matrix is being used.</param>
        /// <param name="adviceToModifyItemUsedMatrix">Generic text to advice where the user should modify matrix output.</param>
        /// <param name="referToTransformOutput">If <c>true</c>, will refer to transform output; 
        /// if <c>false</c> will refer to some transform setting (ex. direct input parameters).</param>
        /// <returns></returns>
        private static List<Run> GenerateWarningOnTransformRemove(string selectedTransformName,
            IEnumerable<Run> itemUsedMatrixDescription, IEnumerable<Run> adviceToModifyItemUsedMatrix, bool referToTransformOutput = true)
        {
            // Message order: transform name, reason, where it is used, advice, closing. The
            // supplied runs must end with their own spacing or punctuation.
            List<Run> messageDescription = new List<Run>() { new Run("The ") };
            messageDescription.Add(new Run(selectedTransformName + " ") { FontWeight = FontWeights.Bold });
            messageDescription.Add(new Run("transform cannot currently be removed because " + (referToTransformOutput ? "its output is used" : "it is in use") + " by "));

            messageDescription.AddRange(itemUsedMatrixDescription);

            messageDescription.Add(new Run("Please remove, or, modify the "));

            messageDescription.AddRange(adviceToModifyItemUsedMatrix);

            messageDescription.Add(new Run("before trying again."));

            return messageDescription;
        }

        /// <summary>
        /// Message used to delete a report element (associated with an evaluation, validation or advice results table).
        /// </summary>
        /// <param name="tableId">The evaluation, validation, or advice results table identifier.</param>
        /// <param name="tableType">The type of table: Evaluation, Validation or Advice.</param>
        /// <returns>The message to be displayed.</returns>
        private static IEnumerable<Run> GenerateWarningOnReportRemove(string tableId, string tableType)
        {
            // The table type appears lower-cased in the sentence and as written for the bold tab
            // name, e.g. "evaluation content" and "Evaluation tab".
            return new List<Run>()
            {
                new Run("The "),
                new Run(tableId + " ") { FontWeight = FontWeights.Bold },
                new Run("report element contains " + tableType.ToLower() + " content. To exclude the element from the report uncheck the "),
                new Run("Include "){FontWeight = FontWeights.Bold},                    
                new Run("option. Alternatively, you can delete the content from the "),                    
                new Run(tableType + " "){FontWeight = FontWeights.Bold},                    
                new Run("tab.")
            };
        }

        /// <summary>
        /// Only words ending in 'y' get "ies", e.g. "property" becomes "properties"; all others
        /// just take "s". An empty string throws in Last.
        /// </summary>
        private static string ConvertWordToPluralForm(string item)
        {
            return item.Last() == 'y' ? 
                item.Remove(item.Length - 1, 1) + "ies" : 
                item + "s";
        }
        #endregion
    }
}
