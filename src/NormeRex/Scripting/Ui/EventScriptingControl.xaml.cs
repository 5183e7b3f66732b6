/*
 * Code-behind for the event scripting view. It switches between a compact label and a wide layout
 * based on width, and passes the XML editor to its EventScriptingViewModel data context. On load
 * it asks that view model to select a default event type, and it holds back tab switches until the
 * tab being left is saved.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NormeRex.Scripting.Ui.ViewModels;
using Syncfusion.Windows.Tools.Controls;

namespace NormeRex.Scripting.Ui
{
    /// <summary>
    ///     Interaction logic for EventScriptingControl.xaml
    /// </summary>
    public partial class EventScriptingControl : UserControl
    {
        public EventScriptingControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;
        }

        private EventScriptingViewModel Context => DataContext as EventScriptingViewModel;

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Below 320 units, for example at 300, only the compact label shows; at 320 or more
            // the wide grid shows and the label is hidden.
            if (e.NewSize.Width < 320)
            {
                CompactLabel.Visibility = Visibility.Visible;
                WideLayoutGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                CompactLabel.Visibility = Visibility.Hidden;
                WideLayoutGrid.Visibility = Visibility.Visible;
            }
        }

        private void ScriptXmlEditor_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Context != null)
            {
                Context.XmlTabViewModel.XmlEditor = XmlEditor;
            }
        }

        private void OnPreviewSelectedTabItemChanged(object sender, PreviewSelectedItemChangedEventArgs e)
        {
            if (Context == null)
                return;

            // The switch is cancelled only when there was a previous tab and saving its
            // AssemblyItemViewModel fails, so a first selection is never cancelled.
            e.Cancel = e.OldSelectedItem != null && !Context.TrySaveTab(((FrameworkElement)e.OldSelectedItem).DataContext as AssemblyItemViewModel);

            // When the switch is allowed, the new item is assigned to the selector here.
            if (!e.Cancel)
                ((Selector)sender).SelectedItem = e.NewSelectedItem;
        }

        private void EventScriptingControl_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This is the room left beside the action button plus 24 units, for example 500 - (76
            // + 24) = 400. At 1 or less, the earlier MaxWidth is kept.
            var maxWidth = ActualWidth - (ActionButton.ActualWidth + 24);
            if (maxWidth > 1)
            {
                NotificationHost.MaxWidth = maxWidth;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            Context?.SelectDefaultEventType();
        }
    }
}
