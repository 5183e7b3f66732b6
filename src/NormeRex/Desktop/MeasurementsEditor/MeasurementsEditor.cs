/*
 * Connects a templated WPF control to the named parts of its template and to the commands and
 * events it exposes. Each Bind method looks up parts with GetTemplateChild. Before it replaces a
 * part it already holds, it detaches its handlers from that part, and it attaches them to the new
 * part only if one was found. When the plate-tab or field-tab toggle buttons change state, the
 * button is adjusted and the content is reloaded. When an external end-event executor fires, any
 * pending edit in the field-data editor is committed. Consumers subscribe to the
 * KineticPointFlagged event through a lock-free compare-exchange loop.
 */
namespace NormeRex.Desktop.MeasurementsEditor
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.CommandWpf;
    using NormeRex.Common.Desktop.ApplicationHelpers;
    using NormeRex.Data.Pmc;
    using NormeRex.Desktop.LayoutGrid;
    using Syncfusion.Windows.Tools.Controls;

    public partial class MeasurementsEditor : NormeRex.Desktop.Controls.DiCustomControl, Charting.IContainerSelector, IDisposable
    {
        /// <summary>
        /// Takes the executor that is no longer in use and removes this control's handler from it,
        /// so it cannot keep committing edits; a null old value, as on the first assignment, is
        /// ignored.
        /// </summary>
        private void DetachEndEventExecutor(InnerEventExecutor oldEventExecutor)
        {
            if (oldEventExecutor == null)
                return;

            oldEventExecutor.InnerEvent -= EventExecutorOnInnerEvent;
        }

        /// <summary>
        /// Any raise of InnerEvent ends the edit in progress in the field-data editor, so a value
        /// typed but not yet committed is written before the outside caller carries on.
        /// </summary>
        private void EventExecutorOnInnerEvent(object sender, EventArgs eventArgs)
        {
            this.CommitDataFieldEdit();
        }

        /// <summary>
        /// A plain dependency-property wrapper; outside code supplies the executor that
        /// CommitDataFieldEdit listens to.
        /// </summary>
        public InnerEventExecutor EndEventExecutor
        {
            get => (InnerEventExecutor)GetValue(EndEventExecutorProperty);
            set => SetValue(EndEventExecutorProperty, value);
        }

        /// <summary>
        /// The getter casts the stored object back to this exact tuple list type, so any other type
        /// stored under CellsProperty throws InvalidCastException on read, while null passes
        /// through unchanged.
        /// </summary>
        public List<Tuple<object, System.Drawing.Color, int, int, string, bool>> Cells
        {
            get => (List<Tuple<object, System.Drawing.Color, int, int, string, bool>>)GetValue(CellsProperty);
            set => SetValue(CellsProperty, value);
        }

        /// <summary>
        /// The same wrapper pattern as Cells, over FieldCellsProperty and with the same tuple
        /// shape.
        /// </summary>
        public List<Tuple<object, System.Drawing.Color, int, int, string, bool>> FieldCells
        {
            get => (List<Tuple<object, System.Drawing.Color, int, int, string, bool>>)GetValue(FieldCellsProperty);
            set => SetValue(FieldCellsProperty, value);
        }

        /// <summary>
        /// Wraps MetaCellsProperty as a list of string pairs; it adds no logic beyond the cast.
        /// </summary>
        public List<Tuple<string, string>> MetaCells
        {
            get => (List<Tuple<string, string>>)GetValue(MetaCellsProperty);
            set => SetValue(MetaCellsProperty, value);
        }

        /// <summary>
        /// Adding and removing subscribers goes through a compare-exchange loop instead of a lock:
        /// each pass builds a new delegate from a snapshot and stores it only if the field still
        /// holds that snapshot. For example, if two threads add handlers at once and one loses the
        /// exchange, that thread retries with the delegate that already contains the other thread's
        /// handler, so neither handler is lost.
        /// </summary>
        public event Action<FlagReference> KineticPointFlagged
        {
            add
            {
                Action<FlagReference> current = this.flagChangedHandler;
                Action<FlagReference> expected;
                do
                {
                    expected = current;
                    var updated = (Action<FlagReference>)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref this.flagChangedHandler, updated, expected);
                }
                while (current != expected);
            }
            // Delegate.Remove returns the delegate unchanged when value was never added and
            // returns null once the last handler is gone; in both cases the exchange succeeds and
            // the loop ends after one pass.
            remove
            {
                Action<FlagReference> current = this.flagChangedHandler;
                Action<FlagReference> expected;
                do
                {
                    expected = current;
                    var updated = (Action<FlagReference>)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref this.flagChangedHandler, updated, expected);
                }
                while (current != expected);
            }
        }

        // The template is applied in MeasurementsEditor.PropertyCallbacksAndTemplate.cs (OnApplyTemplate binds every part, the chart's too).

        private void CommitDataFieldEdit()
        {
            // Before the template is applied, or when it has no DataFieldEditor part, the field is
            // null and this does nothing.
            this.dataFieldEditor?.EndEdit();
        }

        /// <summary>
        /// The bindings are added to this control's own CommandBindings, so the standard Cut, Copy
        /// and Paste commands routed to the control reach these handlers, and the CanExecute
        /// handlers decide whether each command is enabled.
        /// </summary>
        private void RegisterClipboardCommands()
        {
            CommandBinding cutCommandBinding = new CommandBinding(ApplicationCommands.Cut, OnCutCommandExecuted, OnCutCommandCanExecute);
            CommandBinding copyCommandBinding = new CommandBinding(ApplicationCommands.Copy, OnCopyCommandExecuted, OnCopyCommandCanExecute);
            CommandBinding pasteCommandBinding = new CommandBinding(ApplicationCommands.Paste, OnPasteCommandExecuted, OnPasteCommandCanExecute);

            int cutCommandBindingId = this.CommandBindings.Add(cutCommandBinding);
            int copyCommandBindingId = this.CommandBindings.Add(copyCommandBinding);
            int pasteCommandBindingId = this.CommandBindings.Add(pasteCommandBinding);
        }

        /// <summary>
        /// The handler is unhooked from the previous tab control first, so a template that is
        /// applied again does not leave the old control calling OnSelectedTabChanged; if the new
        /// template lacks the part, the field becomes null and nothing is attached.
        /// </summary>
        private void BindTabControl()
        {
            if (this.mainTabControl != null)
            {
                this.mainTabControl.SelectedIndexChanged -= this.OnSelectedTabChanged;
            }

            this.mainTabControl = this.GetTemplateChild("MultipleContainerViewPanel") as TabControlExt;

            if (this.mainTabControl != null)
            {
                this.mainTabControl.SelectedIndexChanged += this.OnSelectedTabChanged;
            }
        }

        /// <summary>
        /// The text box, clear button and decimal separator combo follow the same detach, look up,
        /// attach pattern; the buttons grid is only stored and has no handlers.
        /// </summary>
        private void BindPadView()
        {
            if (this.padViewTextBox != null)
            {
                this.padViewTextBox.TextChanged -= this.OnPadViewTextChanged;
            }

            this.padViewTextBox = this.GetTemplateChild("PadViewTextBox") as TextBox;

            if (this.padViewTextBox != null)
            {
                this.padViewTextBox.TextChanged += this.OnPadViewTextChanged;
            }

            this.padViewButtonsGrid = this.GetTemplateChild("PadViewControlButtonsGrid") as Grid;

            if (this.clearButton != null)
            {
                this.clearButton.Click -= OnClearButtonClick;
            }

            this.clearButton = this.GetTemplateChild("ClearButton") as Button;

            if (this.clearButton != null)
            {
                this.clearButton.Click += OnClearButtonClick;
            }

            if (this.decimalSeparatorCombo != null)
            {
                this.decimalSeparatorCombo.SelectionChanged -= this.OnDecimalSeparatorComboBoxSelectionChanged;
            }

            this.decimalSeparatorCombo = this.GetTemplateChild("DecimalSeparatorComboBox") as ComboBox;

            if (this.decimalSeparatorCombo != null)
            {
                this.decimalSeparatorCombo.SelectionChanged += this.OnDecimalSeparatorComboBoxSelectionChanged;

                // The index is set after the handler is attached, so when the saved setting
                // differs from the combo's current index,
                // OnDecimalSeparatorComboBoxSelectionChanged runs once during binding.
                this.decimalSeparatorCombo.SelectedIndex = this.Settings.MeasurementsDecimalSeparator;
            }
        }

        /// <summary>
        /// The grid view is bound first, then the plate-tab panels, combos and toggles are looked
        /// up; UpdateChartHeader and UpdateRowLabelText run between these lookups, after
        /// endpointTab and padStatusText respectively have been assigned.
        /// </summary>
        private void BindPlateTab()
        {
            this.BindGridView();

            this.endpointTab = this.GetTemplateChild("EndpointGridTab") as TabItemExt;

            this.UpdateChartHeader();

            this.platePlateSelectionPanel = this.GetTemplateChild("PlateTabPlateSelectionPanel") as Panel;
            this.fieldViewPanel = this.GetTemplateChild("PlateTabMatrixSelectionPanel") as Panel;

            if (this.decimalSeparatorComboBox != null)
            {
                this.decimalSeparatorComboBox.SelectionChanged -= this.OnPlateTabPlateComboSelectionChanged;
            }

            // This field, decimalSeparatorComboBox, holds the plate selection combo and is wired
            // to the plate combo handler; it is separate from decimalSeparatorCombo, which
            // BindPadView binds.
            this.decimalSeparatorComboBox = this.GetTemplateChild("PlateTabPlateSelectionCombo") as ComboBox;

            if (this.decimalSeparatorComboBox != null)
            {
                this.decimalSeparatorComboBox.SelectionChanged += this.OnPlateTabPlateComboSelectionChanged;
            }

            if (this.plateMatrixSelectionCombo != null)
            {
                this.plateMatrixSelectionCombo.SelectionChanged -= this.OnPlateTabMatrixComboSelectionChanged;
            }

            this.plateMatrixSelectionCombo = this.GetTemplateChild("PlateTabMatrixSelectionCombo") as ComboBox;

            if (this.plateMatrixSelectionCombo != null)
            {
                this.plateMatrixSelectionCombo.SelectionChanged += this.OnPlateTabMatrixComboSelectionChanged;
            }

            this.padStatusText = this.GetTemplateChild("PlateTabComboboxDescription") as TextBlock;

            this.UpdateRowLabelText();

            //The Control property of both buttons should be initialized at the same time
            //to avoid calling multiple time the Is checked events

            if (this.plateListViewButton != null)
            {
                // One handler serves both Checked and Unchecked, so both subscriptions must be
                // removed to detach it fully.
                this.plateListViewButton.Checked -= this.PlateTabLayoutListViewButtonIsCheckChanged;
                this.plateListViewButton.Unchecked -= this.PlateTabLayoutListViewButtonIsCheckChanged;
            }

            this.plateListViewButton = this.GetTemplateChild("PlateTabLayoutListViewButton") as ToggleButton;

            if (this.plateListViewButton != null)
            {
                this.plateListViewButton.Checked += this.PlateTabLayoutListViewButtonIsCheckChanged;
                this.plateListViewButton.Unchecked += this.PlateTabLayoutListViewButtonIsCheckChanged;
            }

            if (this.fieldToggle != null)
            {
                this.fieldToggle.Checked -= this.PlateTabLayoutColoringButtonOnIsCheckChanged;
                this.fieldToggle.Unchecked -= this.PlateTabLayoutColoringButtonOnIsCheckChanged;
            }

            this.fieldToggle = this.GetTemplateChild("PlateTabLayoutColoringButton") as ToggleButton;

            if (this.fieldToggle != null)
            {
                this.fieldToggle.Checked += this.PlateTabLayoutColoringButtonOnIsCheckChanged;
                this.fieldToggle.Unchecked += this.PlateTabLayoutColoringButtonOnIsCheckChanged;
            }

            // The handler is already attached at this point, so if the button was not checked,
            // Checked fires and runs ModifyClickedToggleButton and a reload; if it was already
            // checked, no event is raised.
            this.fieldToggle.IsChecked = true;
        }

        /// <summary>
        /// The old grid view is unsubscribed and disposed before the new part is looked up, so the
        /// control disposes each grid view it replaces. IsReadOnly is read once here to set
        /// IsEnabled.
        /// </summary>
        private void BindGridView()
        {
            if (this.gridView != null)
            {
                this.gridView.CellsDataChanged -= this.ApplyCellValues;
                this.gridView.SelectionChanged -= this.HandleCellBeginEdit;
                this.gridView.Dispose();
            }

            this.gridView = this.GetTemplateChild("GridViewControl") as ILayoutVisual;

            if (this.gridView != null)
            {
                this.gridView.IsEnabled = !this.IsReadOnly;
                this.gridView.HorizontalPixelScroll = true;
                this.gridView.VerticalPixelScroll = true;
                this.gridView.AllowDragColumns = false;

                this.gridView.CellsDataChanged += this.ApplyCellValues;
                this.gridView.SelectionChanged += this.HandleCellBeginEdit;
                // The font is applied only when DataFontFamily is set; otherwise the font from the
                // template stays in place.
                if (this.DataFontFamily != null)
                {
                    this.gridView.FontFamily = this.DataFontFamily;
                }
            }
        }

        /// <summary>
        /// This is an async void event handler: the sender is adjusted synchronously, then the
        /// reload runs, and any exception from ReloadAsync is raised on the calling synchronization
        /// context instead of being returned to a caller.
        /// </summary>
        private async void PlateTabLayoutListViewButtonIsCheckChanged(object sender, RoutedEventArgs e)
        {
            this.ModifyClickedToggleButton((ToggleButton)sender);

            await this.ReloadAsync();
        }

        /// <summary>
        /// Handles both the checked and the unchecked state of the coloring toggle, in the same way
        /// as the list-view handler: the button is adjusted, then the content is reloaded.
        /// </summary>
        private async void PlateTabLayoutColoringButtonOnIsCheckChanged(object sender, RoutedEventArgs e)
        {
            //Modify clicked button
            ToggleButton clickedToggleButton = (ToggleButton)sender;

            this.ModifyClickedToggleButton(clickedToggleButton);

            await this.ReloadAsync();
        }

        /// <summary>
        /// The data field editor is bound first, then the tab, the plate selector and both toggle
        /// buttons; UpdateFieldVisibility and UpdateItemControls run after the parts they follow
        /// have been assigned.
        /// </summary>
        private void BindFieldDataTab()
        {
            this.BindDataFieldEditor();

            this.containerSubsetPanel = this.GetTemplateChild("FieldDataTabPlateSelectionPanel") as Panel;

            this.containerIdsTabItem = this.GetTemplateChild("FieldDataTab") as TabItemExt;

            this.UpdateFieldVisibility();

            if (this.containerSelector != null)
            {
                this.containerSelector.SelectionChanged -= this.OnFieldTabPlateComboSelectionChanged;
            }

            this.containerSelector = this.GetTemplateChild("FieldDataPlateSelectionCombo") as ComboBox;

            if (this.containerSelector != null)
            {
                this.containerSelector.SelectionChanged += this.OnFieldTabPlateComboSelectionChanged;
            }

            this.UpdateItemControls();

            if (this.fieldListViewButton != null)
            {
                this.fieldListViewButton.Checked -= this.FieldTabLayoutListViewButtonIsCheckChanged;
                this.fieldListViewButton.Unchecked -= this.FieldTabLayoutListViewButtonIsCheckChanged;
            }

            this.fieldListViewButton = this.GetTemplateChild("FieldTabLayoutListViewButton") as ToggleButton;

            if (this.fieldListViewButton != null)
            {
                this.fieldListViewButton.Checked += this.FieldTabLayoutListViewButtonIsCheckChanged;
                this.fieldListViewButton.Unchecked += FieldTabLayoutListViewButtonIsCheckChanged;
            }

            if (this.fieldColoringButton != null)
            {
                this.fieldColoringButton.Checked -= this.FieldTabLayoutColoringButtonOnIsCheckChanged;
                this.fieldColoringButton.Unchecked -= this.FieldTabLayoutColoringButtonOnIsCheckChanged;
            }

            this.fieldColoringButton = this.GetTemplateChild("FieldTabLayoutColoringButton") as ToggleButton;

            if (this.fieldColoringButton != null)
            {
                this.fieldColoringButton.Checked += this.FieldTabLayoutColoringButtonOnIsCheckChanged;
                this.fieldColoringButton.Unchecked += this.FieldTabLayoutColoringButtonOnIsCheckChanged;
            }

            //The order in which the properties are set (checked first) is intentional to avoid an
            //infinite loop (Onchecked is called from OnUnchecked and OnUnchecked from OnChecked...)
            this.fieldListViewButton.IsChecked = true;
            // Each of these two assignments that changes a button's state raises that button's
            // event, so binding can start up to two reloads, one for each button that changes.
            this.fieldColoringButton.IsChecked = false;
        }

        /// <summary>
        /// Handlers are removed from the old editor and the editor is disposed before the new part
        /// is bound. A new context menu is built each time a new editor part is bound;
        /// clearMenuItem2 is the Paste entry and clearMenuItem is the Clear entry.
        /// </summary>
        private void BindDataFieldEditor()
        {

            if (this.dataFieldEditor != null)
            {
                this.dataFieldEditor.CellDataChanged -= this.ValidateFieldValue;
                this.dataFieldEditor.CellsDataChanged -= this.ApplyCellValues2;
                this.dataFieldEditor.SelectionChanged -= this.BeginFieldEdit;
                this.dataFieldEditor.ContextMenuOpening -= this.SetSelectedDataPoint;
                this.dataFieldEditor.Dispose();
            }

            this.dataFieldEditor = this.GetTemplateChild("DataFieldEditor") as ILayoutVisual;

            if (this.dataFieldEditor != null)
            {
                // Construct the ContextMenu
                this.clearMenuItem2 = new MenuItem { Header = "Paste", Command = new RelayCommand(this.PasteFromClipboard) };
                this.clearMenuItem = new MenuItem { Header = "Clear", Command = new RelayCommand(this.FillFieldDefaults) };

                // The RelayCommands are created without a can-execute delegate, so both menu
                // entries stay enabled, even when the editor itself is disabled.
                this.dataFieldEditor.ContextMenu = new ContextMenu { Items = { this.clearMenuItem2, this.clearMenuItem } };

                // Editing is enabled only when neither IsReadOnly nor IsFieldDataReadOnly is set;
                // both values are read once, at bind time.
                this.dataFieldEditor.IsEnabled = !this.IsReadOnly && !this.IsFieldDataReadOnly;
                this.dataFieldEditor.HorizontalPixelScroll = true;
                this.dataFieldEditor.VerticalPixelScroll = true;
                this.dataFieldEditor.AllowDragColumns = false;
                this.dataFieldEditor.CellDataChanged += this.ValidateFieldValue;
                this.dataFieldEditor.CellsDataChanged += this.ApplyCellValues2;
                this.dataFieldEditor.SelectionChanged += this.BeginFieldEdit;
                // Before the menu opens, SetSelectedDataPoint runs, so the Paste and Clear entries
                // act on the point current at that moment.
                this.dataFieldEditor.ContextMenuOpening += this.SetSelectedDataPoint;

                if (this.DataFontFamily != null)
                {
                    this.dataFieldEditor.FontFamily = this.DataFontFamily;
                }
            }
        }

        /// <summary>
        /// Mirrors the plate-tab list-view handler for the field tab: the button is adjusted, then
        /// the content is reloaded.
        /// </summary>
        private async void FieldTabLayoutListViewButtonIsCheckChanged(object sender, RoutedEventArgs e)
        {
            this.ModifyClickedToggleButton((ToggleButton)sender);

            await this.ReloadAsync();
        }

        /// <summary>
        /// The same pattern for the field-tab coloring toggle; because the handler is async void, a
        /// second state change can start another reload before the first one finishes.
        /// </summary>
        private async void FieldTabLayoutColoringButtonOnIsCheckChanged(object sender, RoutedEventArgs e)
        {
            this.ModifyClickedToggleButton((ToggleButton)sender);

            await this.ReloadAsync();
        }
    }
}
