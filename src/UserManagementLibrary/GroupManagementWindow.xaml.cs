using System.ComponentModel;
using System.Windows;
using NormeRex.Security.UserManagement.ViewModels;

namespace UserManagementLibrary
{
	/// <summary>
	/// Interaction logic for GroupManagementWindow.xaml: the groups of the view model set as its data context;
	/// OK commits the staged group changes (the window stays open on a validation error), Cancel drops them.
	/// </summary>
	internal partial class GroupManagementWindow : Window
	{
		public GroupManagementWindow()
		{
			InitializeComponent();
		}

		GroupManagementWindowViewModel ViewModel => (GroupManagementWindowViewModel)DataContext;

		void OnOKButtonClick(object sender, RoutedEventArgs e)
		{
			string error = ViewModel.ValidateAndCommit();
			if (error == null)
			{
				DialogResult = true;
			}
			else
			{
				MessageBox.Show(error, "Error", MessageBoxButton.OK);
			}
		}

		void OnCancelButtonClick(object sender, RoutedEventArgs e)
		{
			ViewModel.Reset();
			DialogResult = false;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			ViewModel.CloseDialogs();
		}
	}
}
