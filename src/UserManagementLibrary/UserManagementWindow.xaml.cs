/*
 * Code-behind for the user management dialog. When the view model reports OS-managed security, it
 * hides the add button, the enable/disable button, and the disabling and unlocking grid columns.
 * The OK button becomes a validate-and-commit call on the view model, and grid selection and
 * double-clicks are forwarded to it. The view model comes from DataContext, so DataContext must be
 * set before any handler runs.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UserManagementLibrary.ViewModels;

namespace UserManagementLibrary
{
	/// <summary>
	/// Interaction logic for UserManagementWindow.xaml
	/// </summary>
	internal partial class UserManagementWindow : Window
	{
		/// <summary>
		/// This is a cast, not "as", so a DataContext of any other type throws InvalidCastException
		/// on first use.
		/// </summary>
		public UserManagementWindowViewModel ViewModel => (UserManagementWindowViewModel)DataContext;

		public UserManagementWindow()
		{
			InitializeComponent();
			Loaded += OnWindowLoaded;
		}

		void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			// Columns are picked by position, so reordering the grid's columns in the XAML changes
			// which ones get hidden.
			DataGridColumn disablingColumn = grid.Columns[2];
			DataGridColumn unlockingColumn = grid.Columns[3];
			Button addButton = AddButton;

			// One visibility value is chained through all four targets: Collapsed under OS-managed
			// security, Visible otherwise.
			Visibility visibility = EnableDisableButton.Visibility = ViewModel.OSManagedSecurity ? Visibility.Collapsed : Visibility.Visible;
			visibility = addButton.Visibility = visibility;
			visibility = unlockingColumn.Visibility = visibility;
			disablingColumn.Visibility = visibility;
		}

		void OnOKButtonClick(object sender, RoutedEventArgs e)
		{
			string error;
			// On failure DialogResult stays unset, so the dialog remains open and the user can
			// correct the input and retry.
			if (ViewModel.ValidateAndCommit(out error))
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
			DialogResult = false;
		}

		void Grid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			DataGridCellInfo cell = grid.CurrentCell;
			if (ViewModel.ModifyUserCommand.CanExecute(null))
			{
				ViewModel.ModifyUserCommand.Execute(null);
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			ViewModel.CloseDependentWindows();
		}

		void Grid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// AddedItems is empty when the selection is cleared, so SelectedUser becomes null.
			UserViewModel selected = e.AddedItems.Cast<UserViewModel>().FirstOrDefault();
			ViewModel.SelectedUser = selected;
		}
	}
}
