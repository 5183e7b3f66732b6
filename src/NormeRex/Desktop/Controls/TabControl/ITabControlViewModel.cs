/*
 * Contract for a disposable view model that exposes a sequence of tabs and the currently selected
 * tab.
 */
using System.Collections.Generic;

namespace NormeRex.Desktop.Controls.TabControl
{
    public interface ITabControlViewModel : System.IDisposable
    {
        IEnumerable<ITabViewModel> Tabs { get; }
        ITabViewModel SelectedTab { get; set; }
    }
}
