/*
 * Abstracts showing a WPF message box and returning the button result.
 */
using System;
using System.Windows;

namespace NormeRex.Common.Desktop
{
    public interface IMessageBoxManager
    {
        /// <summary>
        /// Only message is required; the defaults are an OK button, no icon, and null for the rest.
        /// </summary>
        MessageBoxResult Show(string message,
                              string title = null,
                              MessageBoxButton button = MessageBoxButton.OK,
                              MessageBoxImage icon = MessageBoxImage.None,
                              Window owner = null,
                              string ownerName = null,
                              Action[] hyperlinkActions = null);
    }
}
