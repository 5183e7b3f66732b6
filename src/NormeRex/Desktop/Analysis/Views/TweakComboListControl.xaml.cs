using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Analysis.Views
{
	/// <summary>
	/// Interaction logic for TweakComboListControl.xaml
	/// </summary>
	public partial class TweakComboListControl
	{
		/// <summary>
		/// InitializeComponent loads the XAML markup, so named elements exist only after it runs.
		/// </summary>
		public TweakComboListControl()
		{
			InitializeComponent();
		}
	}
}
