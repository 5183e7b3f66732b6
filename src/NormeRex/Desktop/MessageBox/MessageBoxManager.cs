using System;
using System.Windows;
using NormeRex.PlugIns.Desktop;

namespace NormeRex.Desktop.MessageBox
{
	/// <summary>
	/// Shows the standard WPF message box; the title defaults to empty and the box is owned by the
	/// given window when there is one.
	/// </summary>
	public class MessageBoxManager : IMessageBoxManager
	{
		public MessageBoxResult Show(string message, string title = default, MessageBoxButton button = MessageBoxButton.OK,
			MessageBoxImage icon = MessageBoxImage.None, Window owner = default, Action[] hyperlinkActions = default)
		{
			return owner == null
				? System.Windows.MessageBox.Show(message, title ?? string.Empty, button, icon)
				: System.Windows.MessageBox.Show(owner, message, title ?? string.Empty, button, icon);
		}
	}
}
