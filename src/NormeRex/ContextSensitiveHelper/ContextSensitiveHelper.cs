using System.Windows;
using System.Windows.Forms;
using NormeRex.Common.Util;

namespace NormeRex.ContextSensitiveHelper
{
    /// <summary>
    /// Shows topics of the help file of <see cref="HelpContext.Instance"/> with the Windows help viewer.
    /// </summary>
    public class ContextSensitiveHelper : IContextSensitiveHelper
    {
        public void ShowTopic(string topicId, Window ownerWindowHandle = null)
        {
            var context = HelpContext.Instance;
            Help.ShowHelp(null, context.HelpFilePath, context.GetNavigator(topicId), topicId);
        }

        public void Search(Window ownerWindowHandle = null)
        {
            Help.ShowHelp(null, HelpContext.Instance.HelpFilePath, HelpNavigator.Find, string.Empty);
        }
    }
}
