using System.Windows;
using System.Windows.Controls;

namespace ImportWizard
{
	/// <summary>
	/// Interaction logic for WizardCsvImportManagementControl.xaml
	/// </summary>
	internal partial class WizardCsvImportManagementControl : UserControl
	{
		/// <summary>
		/// Named elements declared in the XAML are usable only after InitializeComponent has run.
		/// </summary>
		public WizardCsvImportManagementControl()
		{
			InitializeComponent();
		}
	}
}
