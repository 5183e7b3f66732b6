/*
 * User control that wires its tab control to the data context's ReportContentTabs list and
 * SelectedTabIndex on the first Loaded event. The Loaded handler builds the ItemsSource binding
 * and a two-way SelectedIndex binding, logs a debug message, then sets a flag. WPF can raise
 * Loaded again when the control re-enters the visual tree, so the flag stops these later calls
 * from rebinding.
 */
namespace NormeRex.Desktop.Analysis.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public partial class ResultsSectionControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set once the bindings exist; it is never reset.
        /// </summary>
        private bool bindingsInitialized;

        public ResultsSectionControl()
        {
            InitializeComponent();
        }
        private void ResultsSectionControl_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (bindingsInitialized)
            {
                return;
            }
            // No Source is given, so the path resolves against the tab control's inherited
            // DataContext.
            System.Windows.Data.Binding itemsSourceBinding = new System.Windows.Data.Binding();
            itemsSourceBinding.Path = new System.Windows.PropertyPath("ReportContentTabs");
            System.Windows.Data.BindingExpressionBase itemsSourceExpression = ReportTabControl.SetBinding(ItemsControl.ItemsSourceProperty, itemsSourceBinding);
            System.Windows.Data.Binding selectedIndexBinding = new System.Windows.Data.Binding();
            selectedIndexBinding.Path = new System.Windows.PropertyPath("SelectedTabIndex");
            // With TwoWay, a tab the user picks writes its index back to SelectedTabIndex.
            selectedIndexBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
            System.Windows.Data.BindingExpressionBase selectedIndexExpression = 
                ReportTabControl.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedIndexProperty, selectedIndexBinding);
            NormeRex.Common.Logger.Debug("Results section loaded successfully.", ImportWizard.LastExceptionHolder.LastException);
            // Set last, so the early return above only applies after both bindings are in place.
            bindingsInitialized = true;
        }
    }
}
