/*
 * Lists the containers of the IContainerCollection found in DataContext, and keeps three checkbox
 * states in the Tag properties of other elements. On load the checkboxes are restored from those
 * Tags, and each Checked handler writes its state back. The auto-fit handler also swaps the grid
 * view.
 */
using System.Windows;
using System.Windows.Controls;
using NormeRex.Desktop.Universal;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// Interaction logic for ContainerIdsEditor.xaml
    /// </summary>
    public partial class ContainerIdsEditor : UserControl
    {
        IContainerCollection ViewModel;

        public ContainerIdsEditor()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This cast throws unless DataContext implements IContainerCollection when Loaded
            // fires.
            ViewModel = (IContainerCollection)DataContext;
            MyListView.ItemsSource = ViewModel.Containers;
            // Each unboxing cast throws unless the Tag already holds a bool.
            autoFit.IsChecked = (bool)MyListView.Tag;
            autoSelect.IsChecked = (bool)AutoSelect.Tag;
            isReadOnlyCheckBox.IsChecked = (bool)IsReadOnlyCheckbox1.Tag;
        }

        private void AutoFit_Checked(object sender, RoutedEventArgs e)
        {
            MyListView.Tag = autoFit.IsChecked;

            // IsChecked is bool?, so a null state fails this pattern and picks the non-autofit
            // view.
            if (MyListView.Tag is bool isAutoFit && isAutoFit)
            {
                MyListView.View = Universe.Components.AutofitGridView();
            }
            else
            {
                MyListView.View = Universe.Components.NoAutofitGridView();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            MyListView.ItemsSource = null;
        }

        private void AutoSelect_Checked(object sender, RoutedEventArgs e)
        {
            AutoSelect.Tag = autoSelect.IsChecked;
        }

        private void IsReadOnlyCheckBox1_Checked(object sender, RoutedEventArgs e)
        {
            IsReadOnlyCheckbox1.Tag = isReadOnlyCheckBox.IsChecked;
        }
    }
}
