/*
 * Exposes a WPF Window through Self together with a title string.
 */
using System.Windows;

namespace NormeRex.PlugIns.Desktop
{
    public interface IMainWindow
    {
        Window Self { get; }

        string Title { get; }
    }
}
