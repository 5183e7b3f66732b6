using System.Windows.Controls;

namespace NormeRex.MatrixTransform.EditorControl.Views
{
	/// <summary>
	/// Interaction logic for TreeSection.xaml
	/// </summary>
	public partial class TreeSection
	{
		/// <summary>
		/// Empty code-behind; the view has no logic of its own.
		/// </summary>
		public TreeSection()
		{
			InitializeComponent();
		}
	}
}
