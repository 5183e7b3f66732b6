using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.RackLayoutEditor.Control.Helpers;
using NormeRex.Desktop.RackLayoutEditor.Control.ViewModels;

namespace NormeRex.Desktop.RackLayoutEditor.Control
{
    /// <summary>
    /// The rack layout editor: the group sequence of a rack layout (its samples in order: type, group, replicates, and
    /// whether each is fixed or of the dynamic section that is repeated to fill the rack) in a grid whose type, group and
    /// replicates are edited in place, with a tool bar to save, undo and redo, add samples of a type before or after the
    /// selection or at the end, delete or clear samples and make them fixed or dynamic. The editing itself is the
    /// <see cref="RackLayoutEditorSession"/>'s; a save that the layout's checks refuse is told in a message box.
    /// </summary>
    public class RackLayoutEditor : UserControl
    {
        private readonly RackLayoutEditorSession _session;
        private readonly DataGrid _grid;
        private readonly Button _undoButton;
        private readonly Button _redoButton;
        private readonly ComboBox _sampleTypeBox;
        private readonly ComboBox _placementBox;
        private readonly TextBox _groupsBox;
        private readonly TextBox _replicatesBox;

        internal RackLayoutEditor(RackLayoutEditorSession session)
        {
            _session = session ?? throw new ArgumentNullException(nameof(session));

            _undoButton = ToolButton("Undo", (s, e) => _session.Undo());
            _redoButton = ToolButton("Redo", (s, e) => _session.Redo());
            _sampleTypeBox = new ComboBox { ItemsSource = _session.SampleTypes.SampleTypes, DisplayMemberPath = nameof(SampleTypeViewModel.Name), MinWidth = 110, SelectedIndex = 0 };
            _groupsBox = new TextBox { Text = "1", Width = 40 };
            _replicatesBox = new TextBox { Text = "1", Width = 40 };
            _placementBox = new ComboBox
            {
                ItemsSource = Enum.GetValues(typeof(AddSampleType)).Cast<AddSampleType>().Select(placement => new CastHelpers.SampleTypeDisplay(placement)).ToList(),
                DisplayMemberPath = nameof(CastHelpers.SampleTypeDisplay.Value),
                SelectedIndex = (int)AddSampleType.Append
            };

            var toolBar = new ToolBar();
            toolBar.Items.Add(ToolButton("Save", OnSaveClick));
            toolBar.Items.Add(new Separator());
            toolBar.Items.Add(_undoButton);
            toolBar.Items.Add(_redoButton);
            toolBar.Items.Add(new Separator());
            toolBar.Items.Add(new Label { Content = "Type" });
            toolBar.Items.Add(_sampleTypeBox);
            toolBar.Items.Add(new Label { Content = "Groups" });
            toolBar.Items.Add(_groupsBox);
            toolBar.Items.Add(new Label { Content = "Replicates" });
            toolBar.Items.Add(_replicatesBox);
            toolBar.Items.Add(_placementBox);
            toolBar.Items.Add(ToolButton("Add", OnAddClick));
            toolBar.Items.Add(new Separator());
            toolBar.Items.Add(ToolButton("Delete", (s, e) => _session.DeleteSamples(_grid.SelectedItems)));
            toolBar.Items.Add(ToolButton("Clear", (s, e) => _session.ClearSamples()));
            toolBar.Items.Add(new Separator());
            toolBar.Items.Add(ToolButton("Make fixed", (s, e) => _session.SetFixed(_grid.SelectedItems, true)));
            toolBar.Items.Add(ToolButton("Make dynamic", (s, e) => _session.SetFixed(_grid.SelectedItems, false)));

            _grid = new DataGrid
            {
                AutoGenerateColumns = false,
                CanUserAddRows = false,
                CanUserDeleteRows = false,
                CanUserSortColumns = false,
                SelectionMode = DataGridSelectionMode.Extended,
                ItemsSource = _session.Samples
            };
            _grid.Columns.Add(new DataGridComboBoxColumn
            {
                Header = "Type",
                ItemsSource = _session.SampleTypes.SampleTypes,
                DisplayMemberPath = nameof(SampleTypeViewModel.Name),
                SelectedItemBinding = new Binding("Sample.Type") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }
            });
            _grid.Columns.Add(new DataGridTextColumn { Header = "Group", Binding = new Binding("Sample.Group") });
            _grid.Columns.Add(new DataGridTextColumn { Header = "Replicates", Binding = new Binding("Sample.Replicates") });
            _grid.Columns.Add(new DataGridCheckBoxColumn { Header = "Fixed", Binding = new Binding("Sample.IsFixed"), IsReadOnly = true });
            _grid.BeginningEdit += (s, e) => _session.BeginEdit(((SampleEditorViewModel)e.Row.Item).Sample);

            var panel = new DockPanel();
            DockPanel.SetDock(toolBar, Dock.Top);
            panel.Children.Add(toolBar);
            panel.Children.Add(_grid);
            Content = panel;

            _session.UndoRedoStateChanged += (s, e) => UpdateUndoRedoButtons();
            UpdateUndoRedoButtons();
        }

        /// <summary>
        /// Raised with the edited layout when the user saves a layout that passes its checks.
        /// </summary>
        internal event Action<UserLayoutType> LayoutSaved;

        private static Button ToolButton(string text, RoutedEventHandler onClick)
        {
            var button = new Button { Content = text };
            button.Click += onClick;
            return button;
        }

        private void UpdateUndoRedoButtons()
        {
            _undoButton.IsEnabled = _session.CanUndo;
            _redoButton.IsEnabled = _session.CanRedo;
        }

        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            if (!(_sampleTypeBox.SelectedItem is SampleTypeViewModel sampleType) ||
                !int.TryParse(_groupsBox.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out var groups) ||
                !int.TryParse(_replicatesBox.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out var replicates))
            {
                System.Windows.MessageBox.Show(Window.GetWindow(this), "Choose a sample type and give the number of groups and replicates.", "Rack Layout Editor");
                return;
            }

            var placement = ((CastHelpers.SampleTypeDisplay)_placementBox.SelectedItem)?.AddSampleType ?? AddSampleType.Append;
            _session.AddSamples(placement, sampleType.Id, groups, replicates, _grid.SelectedItems);
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            UserLayoutType layout;
            try
            {
                layout = _session.Save();
            }
            catch (Exception ex) when (ex is global::NormeRex.Desktop.RackLayoutEditor.Exceptions.InvalidLayoutException || ex is global::NormeRex.Desktop.RackLayoutEditor.Exceptions.InvalidRackException)
            {
                System.Windows.MessageBox.Show(Window.GetWindow(this), ex.Message, "Rack Layout Editor", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            LayoutSaved?.Invoke(layout);
        }
    }
}
