/*
 * Link action that holds one help topic identifier, set once in the constructor and exposed
 * read-only.
 */
namespace NormeRex.ReportXmlConversion
{
    public class OpenHelpLinkAction : LinkActionBase
    {
        private readonly string topicId;

        /// <summary>
        /// The identifier is stored as given, with no null check.
        /// </summary>
        public OpenHelpLinkAction(string topicId)
        {
            this.topicId = topicId;
        }

        public string TopicId
        {
            get { return topicId; }
        }
    }
}
