/*
 * Code-behind for an AvalonEdit script editor that passes loading, validation and undo clearing to
 * its ScriptCodeEditorViewModel data context. When the editor first has a document, it installs a
 * TextMarkerService, hands it to the view model, and from then on marks itself modified and raises
 * CodeChanged on each text edit. Hovering over an error marker shows that marker's text in a
 * tooltip, and double-clicking an error row moves the caret to the error. A toggle shows or hides
 * the error row, moving itself between two button grids and remembering the row's height.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using NormeRex.Data.Roslyn;
using NormeRex.Scripting.Ui.Services;
using NormeRex.Scripting.Ui.ViewModels;
using NormeRex.Scripting.Validation;

namespace NormeRex.Scripting.Ui
{
    /// <summary>
    ///     Interaction logic for ScriptCodeEditorControl.xaml
    /// </summary>
    public partial class ScriptCodeEditorControl : UserControl
    {
        /// <summary>
        /// This tooltip is created once and reused; it is opened by hover over error markers and
        /// closed when the hover stops or the visual lines change.
        /// </summary>
        private readonly ToolTip _tooltip;
        private readonly TextBlock _tooltipContent;
        private TextMarkerService _textMarkerService;

        public event EventHandler CodeChanged;

        /// <summary>
        /// Dependency property behind IsReadOnly, with a default of false.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly",
            typeof(bool),
            typeof(ScriptCodeEditorControl),
            new PropertyMetadata(false));

        /// <summary>
        /// Height restored when the error list is shown. It starts at 100 and is updated each time
        /// the list is hidden.
        /// </summary>
        private int _errorRowHeight = 100;
        private bool _isModified;

        public ScriptCodeEditorControl()
        {
            InitializeComponent();

            Editor.DocumentChanged += OnDocumentChanged;

            DataContextChanged += (sender, args) =>
            {
                // Keeps the toggle's checked state in step with the new view model's
                // ErrorsVisible.
                ErrorListToggle.IsChecked = ViewModel.ErrorsVisible;
            };

            _tooltipContent = new TextBlock()
            {
                TextWrapping = TextWrapping.Wrap
            };

            _tooltip = new ToolTip
            {
                PlacementTarget = Editor,
                Content = _tooltipContent
            };
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public string Code => Editor.Document.Text;

        public bool IsModified
        {
            get => _isModified;

            private set => _isModified = value;
        }

        private ScriptCodeEditorViewModel ViewModel => (ScriptCodeEditorViewModel)DataContext;

        private void OnDocumentChanged(object sender, EventArgs eventArgs)
        {
            // With no document yet, the handler stays subscribed, so the next document change
            // tries again.
            if (Editor.Document == null)
                return;

            // Unsubscribing first makes the setup below run once; otherwise each document change
            // would add another marker service and another TextChanged handler.
            Editor.DocumentChanged -= OnDocumentChanged;

            SetupTextMarkerService();

            ViewModel.SetTextMarkerService(_textMarkerService);

            Editor.Document.TextChanged += (s, args) =>
            {
                RaiseCodeChanged();
            };
        }

        private void SetupTextMarkerService()
        {
            _textMarkerService = new TextMarkerService(Editor);

            var textView = Editor.TextArea.TextView;

            // Registered both as a background renderer and as a line transformer, so markers can
            // draw behind the text and change how the text itself is drawn.
            textView.BackgroundRenderers.Add(_textMarkerService);
            textView.LineTransformers.Add(_textMarkerService);

            IServiceContainer services = textView.Services;

            services.AddService(typeof(TextMarkerService), _textMarkerService);

            textView.MouseHover += OnMouseHover;
            textView.MouseHoverStopped += TextEditorMouseHoverStopped;
            textView.VisualLinesChanged += VisualLinesChanged;
        }

        private void VisualLinesChanged(object sender, EventArgs e)
        {
            if (_tooltip == null)
                return;

            _tooltip.IsOpen = false;
        }

        private void TextEditorMouseHoverStopped(object sender, MouseEventArgs e)
        {
            if (_tooltip == null)
                return;

            _tooltip.IsOpen = false;
            e.Handled = true;
        }

        private void OnMouseHover(object sender, MouseEventArgs e)
        {
            // GetPositionFloor works in document-visual coordinates, so the scroll offset is added
            // to the mouse point; it returns null where no text position exists.
            TextViewPosition? position = Editor.TextArea.TextView.GetPositionFloor(e.GetPosition(Editor.TextArea.TextView) + Editor.TextArea.TextView.ScrollOffset);

            if (!position.HasValue)
                return;

            TryGetTooltip(position.Value.Location);

            e.Handled = true;
        }

        private void TryGetTooltip(TextLocation location)
        {
            // Only error markers count; the first one at the hovered offset supplies the tooltip
            // text.
            var marker = _textMarkerService.GetMarkersAtOffset(Editor.Document.GetOffset(location)).FirstOrDefault(x => x.IsError);

            if (marker == null)
                return;

            _tooltipContent.Text = marker.ToolTip;
            _tooltip.IsOpen = true;
        }

        public void Initialize(string code, EventType? eventType = null, IEnumerable<IScriptAssembly> assemblies = null, IEnumerable<IScriptNamespace> namespaces = null)
        {
            ViewModel.Initialize(code, eventType, assemblies, namespaces);
            // Cleared after the view model call, so any CodeChanged raised during it does not
            // leave the control flagged as modified.
            IsModified = false;
        }

        public bool IsCodeValid(out string errorMessage)
        {
            return ViewModel.ValidateEditorCode(out errorMessage);
        }

        public void ClearUndoStack()
        {
            ViewModel.ClearUndoStack();
        }

        protected virtual void RaiseCodeChanged()
        {
            // The flag is set before handlers run, so subscribers that read IsModified see true.
            IsModified = true;
            CodeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ErrorsGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Acts only when exactly one row is selected and that row's data is a
            // ScriptCompilationError.
            if (sender is DataGrid grid && grid.SelectedItems.Count == 1 && (grid.ItemContainerGenerator.ContainerFromItem(grid.SelectedItem) as DataGridRow)?.DataContext is ScriptCompilationError error)
            {
                IInputElement _ = Keyboard.Focus(Editor);

                // The caret gets the error's column plus one, while ScrollTo is given the column
                // as it stands.
                Editor.TextArea.Caret.Location = new TextLocation(error.Line, error.Column + 1);
                Editor.ScrollTo(error.Line, error.Column);
            }
        }

        private void ErrorListButton_OnChecked(object sender, RoutedEventArgs e)
        {
            ViewModel.ErrorsVisible = ErrorListToggle.IsChecked.GetValueOrDefault();

            if (ViewModel.ErrorsVisible)
                ShowErrorList();
            else
                HideErrorList();
        }

        /// <summary>
        /// Moves the toggle into the top grid, opens a 14-unit splitter row, and gives the error
        /// row its remembered height with a minimum of 50.
        /// </summary>
        private void ShowErrorList()
        {
            if (!TopButtonGrid.Children.Contains(ErrorListToggle))
            {
                if (BottomButtonGrid.Children.Contains(ErrorListToggle))
                {
                    BottomButtonGrid.Children.Remove(ErrorListToggle);
                }

                _ = TopButtonGrid.Children.Add(ErrorListToggle);
            }

            Editor.Margin = new Thickness(0);
            ErrorListToggle.VerticalAlignment = VerticalAlignment.Top;
            SplitterRow.Height = new GridLength(14);

            ErrorsRow.MinHeight = 50;
            ErrorsRow.Height = new GridLength(_errorRowHeight);
        }

        private void HideErrorList()
        {
            if (!BottomButtonGrid.Children.Contains(ErrorListToggle))
            {
                if (TopButtonGrid.Children.Contains(ErrorListToggle))
                {
                    TopButtonGrid.Children.Remove(ErrorListToggle);
                }

                _ = BottomButtonGrid.Children.Add(ErrorListToggle);
            }

            // The editor keeps a 32-unit bottom margin while the toggle sits at the bottom.
            Editor.Margin = new Thickness(0, 0, 0, 32);
            ErrorListToggle.VerticalAlignment = VerticalAlignment.Bottom;

            // The height is read before collapsing the row, so a row dragged to 180 reopens at
            // 180; any fraction is truncated.
            _errorRowHeight = (int)ErrorsRow.ActualHeight;

            SplitterRow.Height = new GridLength(0);

            ErrorsRow.MinHeight = 0;
            ErrorsRow.Height = new GridLength(0);
        }
    }
}
