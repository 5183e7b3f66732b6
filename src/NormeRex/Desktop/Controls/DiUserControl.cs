/*
 * A user control that looks up its dependency container through its owning window on every access
 * and resolves a message box manager from it.
 */
namespace NormeRex.Desktop.Controls;

using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using PlugIns;
using PlugIns.Desktop;

public class DiUserControl : UserControl, IHasContainer
{
    /// <inheritdoc />
    public IDependencyContainer? Container => this.GetContainer();

    protected IMessageBoxManager? MessageBoxManager => Container?.Resolve<IMessageBoxManager>();
}
