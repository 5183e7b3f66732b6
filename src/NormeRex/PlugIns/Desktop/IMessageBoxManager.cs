/*
 * Message box contract using WPF button, icon and result types, with an optional owner window and
 * hyperlink actions.
 */
using System;
using System.Windows;

namespace NormeRex.PlugIns.Desktop
{
    public interface IMessageBoxManager
    {
        MessageBoxResult Show(string message, string title = default, MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None, Window owner = default, Action[] hyperlinkActions = default);
    }
}
