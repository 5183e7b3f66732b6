using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;

namespace NormeRex.Desktop.Controls;

/// <summary>
/// This is designed for use with <see cref="IDependencyContainer"/> to provide easy access to the dependency container.
/// </summary>
public static class DiControlExtensions
{
    private static Window? FindOwningWindow(DependencyObject visual)
    {
        // A hosted element may not be found by Window.GetWindow, so the lookup falls back to
        // walking the visual tree one parent at a time.
        Window? window = Window.GetWindow(visual);
        if (window is not null)
        {
            return window;
        }

        DependencyObject? parent = VisualTreeHelper.GetParent(visual);
        // The recursion ends at the visual root and returns null when no ancestor resolves to a
        // window.
        return parent is null
            ? null
            : FindOwningWindow(parent);
    }

    /// <summary>
    /// Get the <see cref="IDependencyContainer"/> from the visual or one of its parents.
    /// </summary>
    /// <param name="visual"> This could be a control or any visual element. </param>
    /// <returns> The <see cref="IDependencyContainer"/>. </returns>
    public static IDependencyContainer? GetContainer(this DependencyObject visual)
    {
        // A window that does not implement IHasContainer yields null, the same as having no window
        // at all.
        Window? owningWindow = FindOwningWindow(visual);
        return owningWindow is IHasContainer container
            ? container.Container
            : null;
    }
}
