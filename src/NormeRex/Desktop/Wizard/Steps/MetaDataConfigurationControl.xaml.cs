namespace NormeRex.Desktop.Wizard.Steps
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    using NormeRex.Desktop.Tools;

    /// <summary>
    /// Interaction logic for MetaDataConfigurationControl.xaml
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    /// <seealso cref="System.Windows.Markup.IComponentConnector" />
    /// <seealso cref="System.Windows.Markup.IStyleConnector" />
    public partial class MetaDataConfigurationControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MetaDataConfigurationControl"/> class.
        /// </summary>
        public MetaDataConfigurationControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        private MetaDataConfigurationViewModel ViewModel
        {
            get
            {
                return this.DataContext as MetaDataConfigurationViewModel;
            }
        }

        /// <summary>
        /// Handles the Loaded event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel == null)
            {
                return;
            }

            // Subscribing happens on every Loaded event, so a control loaded more than once
            // receives the event once per load.
            this.ViewModel.CurrentRowChanged += this.HandeCurrentRowChanged;
        }
        
        /// <summary>
        /// Handles the Loaded event of the DataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnDataGridLoaded(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel == null)
            {
                return;
            }

            // On first display, focus goes to the Name cell of the currently selected item, if its
            // row has been generated.
            this.FocusNameTextBox();
        }

        /// <summary>
        /// Handles the KeyDown event of the DataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void OnDataGridKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                    // ViewModel is not null-checked here, so this handler assumes the DataContext
                    // is a MetaDataConfigurationViewModel.
                    this.ViewModel.MoveSelection();
                    break;

                default:
                    break;
            }
        }
        
        /// <summary>
        /// Handles the LoadingRow event of the DataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DataGridRowEventArgs"/> instance containing the event data.</param>
        private void OnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Each generated row triggers a scroll and focus attempt, because the selected row's
            // container may exist only once it is loaded.
            this.HandeCurrentRowChanged();
        }

        /// <summary>
        /// Handes the current row changed.
        /// </summary>
        private void HandeCurrentRowChanged()
        {
            // Nothing is scrolled or focused when nothing is selected or the index is negative.
            if (this.ViewModel.SelectedItem == null || this.ViewModel.SelectedRowIndex < 0)
            {
                return;
            }

            // The row is scrolled into view first, so its container exists before the text box is
            // looked up.
            this.dataGrid.ScrollIntoView(this.ViewModel.SelectedItem);
            this.FocusNameTextBox();
        }

        /// <summary>
        /// Focuses the name text box.
        /// </summary>
        private void FocusNameTextBox()
        {
            var textBox = this.GetNameTextBox();
            if (textBox == null)
            {
                return;
            }

            textBox.Focus();
        }

        /// <summary>
        /// Gets the name text box.
        /// </summary>
        /// <returns>A <see cref="TextBox"/></returns>
        private TextBox GetNameTextBox()
        {
            // ContainerFromItem returns null for a row that is virtualised or not yet generated;
            // the null checks below turn this into a no-op.
            var row = (DataGridRow)this.dataGrid.ItemContainerGenerator.ContainerFromItem(this.ViewModel.SelectedItem);
            var cellPresenter = row?.FindVisualChild<DataGridCellsPresenter>();
            // Column 0 is the Name column, as defined in the XAML.
            var cell = (DataGridCell)cellPresenter?.ItemContainerGenerator.ContainerFromIndex(0);
            
            return cell?.FindVisualTreeElements<TextBox>().FirstOrDefault();
        }
        
        /// <summary>
        /// Handles the GotFocus event of the nameTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnNameTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // Index 0 marks the Name column, matching the column order in the XAML.
            this.GotFocus(sender, 0);
        }

        /// <summary>
        /// Handles the GotFocus event of the valueTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnValueTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // Index 1 marks the Value column.
            this.GotFocus(sender, 1);
        }
        
        /// <summary>
        /// Gots the focus.
        /// </summary>
        /// <param name="textBox">The text box.</param>
        /// <param name="selectedIndex">The selected index.</param>
        private void GotFocus(object textBox, int selectedIndex)
        {
            // The focused text box's DataContext is the row item; for any other element the item
            // is null and is still passed to SelectItem.
            var row = (textBox as FrameworkElement)?.DataContext as MetaDataItemViewModel;
            this.ViewModel.SelectItem(row);
            // The column is set after the item is selected, so the view model already has the new
            // row when the column index changes.
            this.ViewModel.SelectedColumnIndex = selectedIndex;
        }
    }
}
