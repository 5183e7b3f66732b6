/*
 * A list box whose item containers are PreRemovableListBoxItem instances rather than the default
 * ListBoxItem.
 */
using System.Windows.Controls;

namespace Casts
{
    class PreRemovableListBox : ListBox
    {
        public PreRemovableListBox()
        {
        }

        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new NormeRex.Desktop.Controls.PreRemovableListBoxItem();
        }
    }
}
