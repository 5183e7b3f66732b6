/*
 * Builds the user message for an integrity validation problem: the caller's message, a blank line,
 * then a second paragraph. IsEnabled on the security client is checked on every GetMessage call to
 * choose that paragraph. When enabled, the paragraph explains that the data was still imported
 * because the account lacks the integrity authorization. Otherwise it suggests enabling the
 * Enhanced Security edition.
 */
using System;
using NormeRex.Desktop.Security;

namespace NormeRex.Desktop.DataImport
{
    public class IntegrityValidationErrorMessages
    {
        private readonly ISecurityManagerClient enhancedSecurity;

        public IntegrityValidationErrorMessages(ISecurityManagerClient enhancedSecurity)
        {
            this.enhancedSecurity = enhancedSecurity ?? throw new ArgumentNullException(nameof(enhancedSecurity));
        }

        private ISecurityManagerClient EnhancedSecurity => enhancedSecurity;

        public RichTextMessage GetMessage(string message)
        {
            return EnhancedSecurity.IsEnabled ?
                GetEntMessage(message) :
                GetBasicMessage(message);
        }

        private RichTextMessage GetEntMessage(string message)
        {
            return AddMessageParagraphs(message, GetBlockInfoMessage());
        }

        private RichTextMessage GetBasicMessage(string message)
        {
            return AddMessageParagraphs(message, GetUpgradeMessage());
        }

        private RichTextMessage AddMessageParagraphs(string message, RichTextMessage secondParagraph)
        {
            // Two newlines after the message leave an empty line between it and the second
            // paragraph.
            var problemParagraphs = $"{message}{Environment.NewLine}{Environment.NewLine}";
            return problemParagraphs + secondParagraph;
        }

        private RichTextMessage GetUpgradeMessage()
        {
            // The text contains an HTML mailto anchor, so it shows as a link only where the
            // RichTextMessage is rendered as rich text.
            return "To block and log attempted import of invalid data files, " +
                   "please enable Enhanced Security edition (contact " +
                   "<a href=\"mailto:support@vendor.example?subject=NormeRex Desktop Support Query\">support@vendor.example</a> " +
                   "for more information).";
        }

        private RichTextMessage GetBlockInfoMessage()
        {
            // The Environment.NewLine splits this explanation into two lines within the second
            // paragraph.
            return "Despite this integrity issue, the data has been imported. This is because the Validate Internal Import Integrity authorization is not applied on this user account. "
                   + Environment.NewLine + "If the import of possibly invalid data should be blocked, please contact your administrator to require Internal Import Integrity.";
        }
    }
}
