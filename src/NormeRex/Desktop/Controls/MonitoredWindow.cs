/*
 * A window that receives its container through Unity's Dependency attribute and registers itself
 * with a security monitor the first time it is activated, but only if the container has one
 * registered; closing the window clears the registered flag.
 */
namespace NormeRex.Desktop.Controls;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using PlugIns;
using PlugIns.Desktop;
using Unity;

public abstract class MonitoredWindow : Window, IDiWindow
{
    private bool _isRegistered;
    private IDependencyContainer? _container;

    /// <inheritdoc />
    [Dependency]
    public IDependencyContainer? Container
    {
        get => _container;
        set => _container = value;
    }

    protected IMessageBoxManager? MessageBoxManager => Container.Resolve<IMessageBoxManager>();

    private ISecurityMonitor? SecurityMonitor => Container.IsRegistered<ISecurityMonitor>()
        ? Container.Resolve<ISecurityMonitor>()
        : null;

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);
        // OnActivated runs each time the window is activated, so this flag keeps registration to a
        // single call.
        if (_isRegistered)
        {
            return;
        }

        SecurityMonitor?.Register(this);
        _isRegistered = true;
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        _isRegistered = false;
    }
}

/// <summary>
/// Indicates control can be a host for XAML rendering.
/// </summary>
public interface IDiWindow : IHasContainer;
