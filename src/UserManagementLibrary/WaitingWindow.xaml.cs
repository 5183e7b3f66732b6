using System.Windows;

namespace UserManagementLibrary
{
	/// <summary>
	/// Interaction logic for WaitingWindow.xaml
	/// </summary>
	public partial class WaitingWindow : Window
	{
		/// <summary>
		/// Shown by the console while the management data loads.
		/// </summary>
		public WaitingWindow()
		{
			InitializeComponent();
		}
	}
}
