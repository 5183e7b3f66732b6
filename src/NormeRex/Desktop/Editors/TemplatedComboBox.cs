/*
 * ComboBox whose only change is looking up its default style under its own type instead of
 * ComboBox.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Editors
{
	public class TemplatedComboBox : ComboBox
	{
		static TemplatedComboBox()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TemplatedComboBox), new FrameworkPropertyMetadata(typeof(TemplatedComboBox)));
		}
	}
}
