/*
 * Opens the WPF user management and change-password dialogs for the host and tracks each dialog it
 * registers. It can close them all and reports, through Closed, when the last one has gone.
 * Display shows a waiting window while the dialog's view model is initialised with transaction
 * wrappers around user and group management, run back on the UI dispatcher. Close may be called
 * from any thread, since each window is closed through its own dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using NormeRex.PlugIns.Interfaces.Security;


namespace UserManagementLibrary
{
	public partial class WpfUserManagementConsole : IUserManagementConsole, IUserSessionConsole
	{
		public void Display(object ownerWindowHandle, ManagementConsoleConfiguration configuration, IAuthorisation authorisation, ILogInLog logInLog, IAuditTrail auditTrail, Func<IEnumerable<IUserSettings>, string> usersValidator, Func<IEnumerable<AuthorisationGroup>, string> groupsValidator, string loggedInLastSummary)
		{
			var dialog = new UserManagementWindow();
			var waitingWindow = new WaitingWindow();
			var ownerWindow = ownerWindowHandle as Window;

			Cursor dialogCursor = dialog.Cursor;
			dialog.Cursor = Cursors.Wait;
			waitingWindow.Show();

			// The worker thread only posts back to the UI dispatcher captured here. Invoke waits
			// until the UI thread pumps its queue, which the ShowDialog call below does.
			ThreadPool.QueueUserWorkItem(dispatcher=>
			{
				((Dispatcher) dispatcher).Invoke(new Action(() =>
				{
					var transactionUserManagement = new Transactions.TransactionUserManagement(configuration.UserManagement, usersValidator);
					var transactionGroupManagement = new NormeRex.Security.UserManagement.Transactions.TransactionGroupManagement(authorisation, groupsValidator);

					dialog.ViewModel.Initialise(transactionUserManagement, transactionGroupManagement, configuration.SecurityOptionsManagement, logInLog,
						auditTrail, configuration.UserName, loggedInLastSummary, configuration.ResetTimeOutAction);

					dialog.Cursor = dialogCursor;
					waitingWindow.Close();
				}));
			}, Dispatcher.CurrentDispatcher);
			
			// Registered before ShowDialog so its Closed event is tracked; the waiting window is
			// not registered and never counts toward Closed.
			RegisterWindow(dialog);
			
			if (ownerWindow != null)
			{
				dialog.Owner = ownerWindow;
			}
			dialog.ShowDialog();
		}

		public bool DisplayChangePassword(object ownerWindowHandle, ManagementConsoleConfiguration configuration, bool force)
		{
			ISecurityOptions securityOptions = configuration.SecurityOptionsManagement.GetOptions();
			var window = new ChangePasswordWindow(configuration.UserManagement, configuration.UserName, securityOptions, configuration.ResetTimeOutAction, force);
			RegisterWindow(window);
			// A null DialogResult counts as false.
			return window.ShowDialog().GetValueOrDefault();
		}

		public void Close()
		{
			// Iterates a copy because each close removes the window from _openedWindows via
			// OnWindowClosed.
			foreach (Window window in _openedWindows.ToArray())
			{
				Window localWindow = window;
				window.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(localWindow.Close));
			}
		}


		#region IUserSessionConsole

		public event Action<IUserSessionConsole> Closed;

		void RaiseClosed()
		{
			if (Closed != null) Closed(this);
		}
		
		#endregion

		#region Helpers
		readonly List<Window> _openedWindows = new List<Window>();

		void RegisterWindow(Window window)
		{
			window.Closed += OnWindowClosed;
			_openedWindows.Add(window);
		}

		void OnWindowClosed(object sender, EventArgs e)
		{
			_openedWindows.Remove((Window)sender);
			// Closed fires each time the count of tracked windows falls to zero.
			if (_openedWindows.Count == 0)
			{
				RaiseClosed();
			}
		}		
		#endregion


	}
}
