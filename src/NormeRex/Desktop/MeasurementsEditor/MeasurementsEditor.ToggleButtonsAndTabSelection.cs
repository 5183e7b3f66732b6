using System.Windows;
using System.Windows.Controls.Primitives;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.MeasurementsEditor
{
    /// <summary>
    /// The pairing of the tabs' view toggle buttons, the tab selection kept in step with SelectedTabIndex, and the
    /// Z-focus scan test of a matrix.
    /// </summary>
    public partial class MeasurementsEditor
    {
        /// <summary>
        /// The list view and coloring buttons of a tab are one choice: the other button of the pair takes the opposite
        /// state (which re-enters the handlers for it), the tab's layout is marked to be drawn again (row 1 for the plate
        /// tab, row 2 for the field data tab) and the drawing flags follow the buttons.
        /// </summary>
        private void ModifyClickedToggleButton(ToggleButton clickedButton)
        {
            ToggleButton otherButton;
            if (clickedButton == plateListViewButton || clickedButton == fieldToggle)
            {
                otherButton = clickedButton == plateListViewButton ? fieldToggle : plateListViewButton;
                rowVisibility[PlateTabIndex] = false;
            }
            else
            {
                otherButton = clickedButton == fieldListViewButton ? fieldColoringButton : fieldListViewButton;
                rowVisibility[FieldTabIndex] = false;
            }

            if (otherButton != null)
            {
                otherButton.IsChecked = clickedButton.IsChecked != true;
            }

            isRefreshing = plateListViewButton?.IsChecked == true;
            isSyncingTabs = fieldToggle?.IsChecked == true;
            isLayoutChanging = fieldListViewButton?.IsChecked == true;
            isPadViewLoaded = fieldColoringButton?.IsChecked == true;
        }

        /// <summary>
        /// The tab control's selection is the editor's SelectedTabIndex (which the tabs' loading reads); the selected tab is
        /// then loaded.
        /// </summary>
        private void OnSelectedTabChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SetCurrentValue(SelectedTabIndexProperty, mainTabControl.SelectedIndex);
            OnRefresh(sender);
        }

        /// <summary>
        /// A SelectedTabIndex set from outside selects that tab (whose selection change loads it).
        /// </summary>
        private static void OnSelectedTabIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (MeasurementsEditor)d;
            if (editor.mainTabControl != null && editor.mainTabControl.SelectedIndex != (int)e.NewValue)
            {
                editor.mainTabControl.SelectedIndex = (int)e.NewValue;
            }
        }

        /// <summary>
        /// A matrix of type five of the model's MatrixType (a Z-focus scan) is edited one matrix at a time in the plate view.
        /// </summary>
        private static bool IsTypeFiveMatrix(Matrix matrix)
        {
            return matrix.Type == MatrixType.ZFocusScan;
        }
    }
}
