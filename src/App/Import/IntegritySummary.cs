/*
 * Builds the integrity validation summaries through three factory methods, each fixing the summary
 * type. Because the setters are private and only these factories set them, Type and ErrorMessage
 * stay as they were at creation.
 */
using System;
using NormeRex;
using NormeRex.PlugIns.ImportMethod;

namespace App.Import
{
    internal class IntegritySummary : IIntegrityValidationSummary
    {
        public IntegrityValidationSummaryType Type { get; private set; }

        public RichTextMessage ErrorMessage { get; private set; }

        /// <summary>
        /// A success summary carries no message, so ErrorMessage stays null.
        /// </summary>
        public static IIntegrityValidationSummary CreateEmpty()
        {
            return new IntegritySummary() { Type = IntegrityValidationSummaryType.Success };
        }

        public static IIntegrityValidationSummary CreateFailure(RichTextMessage errorMessage)
        {
            return new IntegritySummary()
            {
                Type = IntegrityValidationSummaryType.Error,
                ErrorMessage = errorMessage
            };
        }

        /// <summary>
        /// A warning stores its text in ErrorMessage too; it differs from CreateFailure only in
        /// Type.
        /// </summary>
        public static IIntegrityValidationSummary CreateWarning(RichTextMessage errorMessage)
        {
            return new IntegritySummary()
            {
                Type = IntegrityValidationSummaryType.Warning,
                ErrorMessage = errorMessage
            };
        }
    }
}
