/*
 * Hosts the microplate tab and opens the sample types dialog through its
 * LayoutManagementSectionViewModel.
 */
namespace NormeRex.Desktop.Analysis.Views
{
	using System.Windows;
	using System.Windows.Controls;
	using ImportWizard;

	/// <summary>
	/// Interaction logic for MicroplateTabControl.xaml
	/// </summary>
	public partial class MicroplateTabControl : UserControl
	{
		public MicroplateTabControl()
		{
			this.InitializeComponent();
		}

		private LayoutManagementSectionViewModel ViewModel =>
			this.DataContext as LayoutManagementSectionViewModel;

		private void OnSampleTypesButtonClick(object sender, RoutedEventArgs e)
		{
			// Passes the window containing this control to the view model's dialog call.
			this.ViewModel.ShowSampleTypesDialog(Window.GetWindow(this));
		}
	}
}
