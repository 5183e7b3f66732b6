namespace NormeRex.Desktop.Controls;

using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using PlugIns;
using PlugIns.Desktop;

/// <summary>
/// A custom (not user) control that has access to the dependency container.
/// </summary>
public class DiCustomControl : Control, IHasContainer
{
    /// <summary>
    /// This is looked up on each access, so it stays null until the control is placed inside a
    /// window that has a container.
    /// </summary>
    public IDependencyContainer? Container => this.GetContainer();

    protected IMessageBoxManager? MessageBoxManager => Container?.Resolve<IMessageBoxManager>();
}
