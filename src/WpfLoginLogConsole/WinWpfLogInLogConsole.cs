using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using NormeRex.PlugIns.Interfaces.Security;

namespace WpfLoginLogConsole
{
	/// <summary>
	/// Shows the log in log (as its XML export) in a window of its own; raises Closed once its last window has closed.
	/// Any input in a window resets the session time-out.
	/// </summary>
	public class WinWpfLogInLogConsole : ILogInLogConsole
	{
		readonly List<Window> _openedWindows = new List<Window>();

		public event Action<IUserSessionConsole> Closed;

		public void Display(ILogInLog logInLog, Action resetTimeOutAction)
		{
			if (logInLog == null) throw new ArgumentNullException("logInLog");
			if (resetTimeOutAction == null) throw new ArgumentNullException("resetTimeOutAction");

			string filePath = Path.GetTempFileName();
			string xml;
			try
			{
				logInLog.ExportLogAsXml(filePath);
				xml = File.ReadAllText(filePath);
			}
			finally
			{
				File.Delete(filePath);
			}

			var window = new Window
			{
				Title = "Log In Log",
				Width = 800,
				Height = 600,
				Content = new TextBox
				{
					Text = xml,
					IsReadOnly = true,
					HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
					VerticalScrollBarVisibility = ScrollBarVisibility.Auto
				}
			};
			window.PreviewMouseDown += (sender, e) => resetTimeOutAction();
			window.PreviewKeyDown += (sender, e) => resetTimeOutAction();
			window.Closed += OnWindowClosed;
			_openedWindows.Add(window);
			window.Show();
		}

		public void Close()
		{
			foreach (Window window in _openedWindows.ToArray())
			{
				window.Close();
			}
		}

		void OnWindowClosed(object sender, EventArgs e)
		{
			_openedWindows.Remove((Window)sender);
			if (_openedWindows.Count == 0 && Closed != null)
			{
				Closed(this);
			}
		}
	}
}
