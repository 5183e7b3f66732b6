using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace NormeRex.ContextSensitiveHelper
{
    /// <summary>
    /// The help file that context help is shown from, and how a topic is looked up in it: an empty
    /// topic opens the contents, a number is a context (map) id, anything else is a topic path.
    /// </summary>
    public class HelpContext
    {
        private string helpFilePath;

        private HelpContext(string helpFilePath)
        {
            this.helpFilePath = helpFilePath;
        }

        /// <summary>
        /// The context the programs set up at start (see <see cref="InjectContext"/>).
        /// </summary>
        public static HelpContext Instance { get; } = new HelpContext(null);

        public string HelpFilePath => this.helpFilePath;

        public static HelpContext FromFile(string helpFilePath)
        {
            return new HelpContext(helpFilePath);
        }

        /// <summary>
        /// Takes over the help file of the given context.
        /// </summary>
        public void InjectContext(HelpContext context)
        {
            this.helpFilePath = context.HelpFilePath;
        }

        public HelpNavigator GetNavigator(string topicId)
        {
            if (string.IsNullOrEmpty(topicId))
            {
                return HelpNavigator.TableOfContents;
            }

            return topicId.All(char.IsDigit) ? HelpNavigator.TopicId : HelpNavigator.Topic;
        }

        public static void ShowTopic(string topicId, Window ownerWindowHandle = null)
        {
            ContextSensitiveHelpProvider.CreateSensitiveHelper().ShowTopic(topicId, ownerWindowHandle);
        }
    }
}
