/*
 * Contract for showing a help topic or a help search, optionally owned by a window.
 */
using System.Windows;

namespace NormeRex.PlugIns.Desktop
{
    public interface IContextHelp
    {
        void ShowTopic(string topicId, Window ownerWindowHandle = null);

        void Search(Window ownerWindowHandle = null);
    }
}
