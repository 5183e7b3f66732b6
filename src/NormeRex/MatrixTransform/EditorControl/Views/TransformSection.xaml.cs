/*
 * Code-behind for the transform section, which wires the view to its TransformSectionViewModel
 * whenever the DataContext changes. It hosts a WebBrowser that shows the help page named by the
 * view model's HelpFilePath and passes link clicks back to the view model. It also redraws the
 * warning text, widens the relevant transforms column when auxiliary matrices are supported, and
 * turns mouse wheel and right-click input into scrolling and row selection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using NormeRex.Desktop.Tools;
using NormeRex.MatrixTransform.EditorControl.Helpers.WebBrowserUtility;
using NormeRex.MatrixTransform.EditorControl.ViewModels;

namespace NormeRex.MatrixTransform.EditorControl.Views
{
	/// <summary>
	/// Interaction logic for TransformSection.xaml
	/// </summary>
	internal partial class TransformSection
	{
        private readonly WebBrowserHostUIHandler _webBrowserHandler;

		public TransformSection()
		{
			InitializeComponent();
            // The handler wraps the WebBrowser control and is given two settings: the browser's
            // own context menu is turned off and script errors are suppressed.
            _webBrowserHandler = new WebBrowserHostUIHandler(WebBrowser)
            {
                IsWebBrowserContextMenuEnabled = false,
                ScriptErrorsSuppressed = true
            };
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// This is a hard cast, so a DataContext of any other type throws InvalidCastException,
        /// while a null DataContext yields null and is caught by the check below.
        /// </summary>
        private TransformSectionViewModel ViewModel => (TransformSectionViewModel) DataContext;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // Each DataContext change subscribes these handlers on the new view model.
            ViewModel.WarningMessageVisibilityChanged += OnWarningMessageVisibilityChanged;
            ViewModel.IsRelevantTransformsChanged += OnIsRelevantTransformsChanged;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

            // The null-conditional chain compared with true treats missing measurements or
            // matrices as having no auxiliary matrix. Example: with a column width of 200, the
            // column becomes 290 and the header also grows by 90 to stay aligned.
            if (ViewModel.SupportedMeasurements?.Matrices?.Any(x => x.Type == Data.Xml.MatrixType.Auxiliary) == true)
            {
                var columnExtension = 90;
                RelevantTransformsColumn.Width =
                    new GridLength(RelevantTransformsColumn.Width.Value + columnExtension);
                RelevantTransformColumnHeader.Width += columnExtension;
            }
        }

        /// <summary>
        /// WebBrowser.Source is no dependency property, so the help page of the chosen transform is navigated to here.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TransformSectionViewModel.HelpFilePath) && !string.IsNullOrEmpty(ViewModel.HelpFilePath))
            {
                // HelpFilePath must form an absolute URI, because the Uri constructor rejects
                // relative strings.
                WebBrowser.Navigate(new Uri(ViewModel.HelpFilePath));
            }
        }

        /// <summary>
        /// The help page itself is let through; a link followed from it is cancelled here and handed to the view
        /// model, which opens a help topic through the hub or an outside address in the shell.
        /// </summary>
        private void OnWebBrowserNavigating(object sender, NavigatingCancelEventArgs e)
        {
            // A null target is let through, and so are all navigations while no help path is set.
            if (e.Uri == null || string.IsNullOrEmpty(ViewModel.HelpFilePath) || e.Uri.Equals(new Uri(ViewModel.HelpFilePath)))
            {
                return;
            }

            e.Cancel = true;
            ViewModel.UserNavigatedCommand.Execute(e.Uri);
        }

        private void OnIsRelevantTransformsChanged(object sender, EventArgs eventArgs)
        {
            // When the set of relevant transforms changes, the horizontal scroll is reset so the
            // list starts at its left edge.
            ScrollViewer.ScrollToLeftEnd();
        }

        private void OnWarningMessageVisibilityChanged(object sender, EventArgs e)
        {
            // Old inlines are cleared first, so a null warning leaves the text block empty rather
            // than showing the previous message.
            WarningMessageTextBlock.Inlines.Clear();

            if (ViewModel.WarningMessage == null)
            {
                return;
            }

            WarningMessageTextBlock.Inlines.AddRange(ViewModel.WarningMessage);
        }

        private void HandleRelevantTransformsListItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking an entry calls the view model's create action directly, with no
            // arguments.
            ViewModel.CreateTransformExecute();
        }

        private void OnSummaryGridPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only the sign of Delta is used, so each wheel event scrolls one line whatever its
            // size. Marking the event handled stops an enclosing scroller from scrolling as well.
            if (e.Delta > 0)
            {
                ScrollBar.LineUpCommand.Execute(null, SummaryScrollViewer);
            }
            else
            {
                ScrollBar.LineDownCommand.Execute(null, SummaryScrollViewer);
            }

            e.Handled = true;
        }

        private void ContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            ((ContextMenu)sender).DataContext = ViewModel;
        }

        private void TransformsList_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The row is found by walking up from the element actually clicked. A click outside
            // any row selects nothing.
            var row = ((FrameworkElement)e.OriginalSource).ParentOfType<DataGridRow>(false);

            if (row == null)
            {
                return;
            }

            // Focusing and selecting the row under the cursor makes the context menu act on that
            // row rather than on the earlier selection.
            row.Focus();
            TransformsList.SelectedItem = row.DataContext;
        }
	}
}
