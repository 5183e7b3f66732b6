using System;
using System.Windows;

namespace UserManagementLibrary
{
	/// <summary>
	/// Interaction logic for SecurityOptionsWindow.xaml: the options of the view model set as its data context,
	/// saved by the caller when the dialog closes with OK.
	/// </summary>
	internal partial class SecurityOptionsWindow : Window
	{
		private readonly Action _resetTimeOutAction;

		public SecurityOptionsWindow(Action resetTimeOutAction)
		{
			if (resetTimeOutAction == null)
			{
				throw new ArgumentNullException("resetTimeOutAction", "This parameter is required");
			}
			_resetTimeOutAction = resetTimeOutAction;
			InitializeComponent();
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			_resetTimeOutAction();
			DialogResult = true;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			_resetTimeOutAction();
			DialogResult = false;
		}
	}
}
