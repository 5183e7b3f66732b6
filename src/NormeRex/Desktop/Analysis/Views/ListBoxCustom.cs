/*
 * Adds a bindable SelectedItemsList dependency property to ListBox, because ListBox.SelectedItems
 * itself cannot be a binding target. Every selection change writes SelectedItems into the new
 * property.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Analysis.Views
{
  public class ListBoxCustom : ListBox
  {
    public ListBoxCustom()
    {
      SelectionChanged += ListBoxCustom_SelectionChanged;
    }

    #region DependencyProperties
    /// <summary>
    /// The value stays null until the first selection change. The metadata isn't two-way by
    /// default, so a binding needs TwoWay or OneWayToSource to push the list to its source.
    /// </summary>
    public static readonly DependencyProperty SelectedItemsListProperty = DependencyProperty.Register(nameof(SelectedItemsList), typeof(IList), typeof(ListBoxCustom), new PropertyMetadata(null));
    #endregion

    #region Methods

    private void ListBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      SelectedItemsList = SelectedItems;
    }

    #endregion

    #region Properties
    public IList SelectedItemsList
    {
      get { return (IList)GetValue(SelectedItemsListProperty); }
      set { SetValue(SelectedItemsListProperty, value); }
    }
    #endregion
  }
}
