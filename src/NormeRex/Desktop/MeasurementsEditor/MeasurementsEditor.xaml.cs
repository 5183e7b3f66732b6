/*
 * Handles the optical measurements editor's UI events and redraws its grids. The decimal separator
 * choice changes a shared cultureInfo, which FormatPadViewData applies as a temporary formatter
 * override while it turns Containers into Pad View text. Clipboard commands work on
 * padViewTextBox. Grid edits return through ApplyCellValues into Containers, and the property is
 * then replaced with a new instance so that change notification fires. The two redraw methods
 * build a LayoutGridStyle from instance flags (isRefreshing, isSyncingTabs, isPadViewLoaded,
 * isLayoutChanging), select visual data and render it through LayoutRendererFactory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NormeRex.Common;
using NormeRex.Common.Desktop;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.LayoutGrid;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Formatting;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;
using Syncfusion.Windows.Controls.Grid;

namespace NormeRex.Desktop.MeasurementsEditor
{
    /// <summary>
    /// Optical measurements editor
    /// </summary>
    public partial class MeasurementsEditor
    {
        private void SourceWorkbookOnActiveTabChanged(object sender, SpreadsheetGear.Windows.Controls.ActiveTabChangedEventArgs e)
        {
            // Each worksheet is initialised through the helper every time it becomes the active
            // tab, not only on first display.
            SpreadSheetGearHelper.InitWorksheet(e.Sheet);
        }

        private void SourceWorkbookOnShowError(object sender, SpreadsheetGear.Windows.Controls.ShowErrorEventArgs e)
        {
            // The error is marked handled and nothing is logged or shown here.
            e.Handled = true;
        }

        private void OnDecimalSeparatorComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedIndex = decimalSeparatorCombo.SelectedIndex;
            // WPF reports -1 when no item is selected, for example while the combo's items are
            // being reset.
            if (selectedIndex <= -1)
            {
                // No combo item selected.
                return;
            }

            // The index is stored in the settings, not the separator string, so index 0 keeps
            // following the current culture.
            Settings.MeasurementsDecimalSeparator = selectedIndex;

            var separator = GetDecimalSeparator(selectedIndex);
            // Changing the shared cultureInfo affects every later FormatPadViewData call. For
            // example, index 2 sets its decimal separator to ",".
            cultureInfo.NumberFormat.NumberDecimalSeparator = separator;
            // The text box may not exist yet, in which case only the culture is updated.
            if (padViewTextBox != null)
            {
                padViewTextBox.Text = FormatPadViewData();
            }
        }

        private string GetDecimalSeparator(int index)
        {
            // Index 0 uses the current culture's separator, 1 is a dot and 2 is a comma. Any other
            // index throws.
            switch (index)
            {
                case 0:
                    return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                case 1:
                    return ".";
                case 2:
                    return ",";
                default:
                    throw new NotSupportedException("The decimal separator is not supported.");
            }
        }

        private void OnClearButtonClick(object sender, RoutedEventArgs e)
        {
            // Emptying the text raises TextChanged, so OnPadViewTextChanged handles it like any
            // typed edit.
            padViewTextBox.Text = "";
        }

        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "The Pad View text should not throw exceptions, should just be empty.")]
        private string FormatPadViewData()
        {
            try
            {
                // The override is set before the null check so that the finally block resets it on
                // every path.
                PmcExtensions.SetFormatterLocalCultureOverride(cultureInfo);
                // There seem to be a potential cases where the Pad View text is constructed before all properties are initialized (e.g. Meta)
                if (Containers == null || SupportedMeasurements == null)
                {
                    // This returns an empty string until both Containers and SupportedMeasurements
                    // are set.
                    return "";
                }
                return Containers.Format(SupportedMeasurements, IsMultiplePlateView, ExportType, false);
            }
            catch (Exception e)
            {
                // Any failure is logged and yields an empty Pad View instead of propagating to the
                // caller.
                Logger.Error("Failed to format PMC data for Pad View in Measurements control.", e);
                return "";
            }
            finally
            {
                // The override is cleared even after an exception, so formatting outside this
                // method does not use this editor's culture.
                PmcExtensions.SetFormatterLocalCultureOverride(null);
            }
        }

        private void OnPasteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (padViewTextBox == null)
            {
                return;
            }

            // Paste replaces the whole Pad View text with the clipboard text; it does not insert
            // at the caret.
            padViewTextBox.Text = Clipboard.GetText();
        }

        private void OnPasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (padViewTextBox == null)
            {
                // Leaving CanExecute unset keeps its default of false, so the command is disabled.
                return;
            }

            // Paste needs text on the clipboard and a Pad View that is not read-only.
            e.CanExecute = Clipboard.ContainsText() && !PadViewIsReadOnly;
        }

        private void OnCutCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (padViewTextBox == null)
            {
                return;
            }

            // Cut needs a non-empty selection and a writable Pad View.
            e.CanExecute = padViewTextBox.SelectionLength > 0 && !PadViewIsReadOnly;
        }

        private void OnCopyCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (padViewTextBox == null)
            {
                return;
            }

            // Copy needs only a selection, so it also works in read-only mode.
            e.CanExecute = padViewTextBox.SelectionLength > 0;
        }

        private void OnCutCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (padViewTextBox == null)
            {
                return;
            }

            // The selected text is captured before Text is replaced, because the replacement
            // resets the selection. For example, in "12.5;3.0" a selection with start 5 and length
            // 3 leaves "12.5;" and puts "3.0" on the clipboard.
            var selectedText = padViewTextBox.SelectedText;
            padViewTextBox.Text = padViewTextBox.Text.Remove(padViewTextBox.SelectionStart, padViewTextBox.SelectionLength);
            Clipboard.SetText(selectedText);
        }

        private void OnCopyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (padViewTextBox == null)
            {
                return;
            }

            var selectedText = padViewTextBox.SelectedText;
            Clipboard.SetText(selectedText);
        }

        private void UpdateMetaTabVisibility()
        {
            if (padTabItem == null)
            {
                return;
            }

            var tabItem = padTabItem;

            Visibility visibility;

            // A null or empty Meta collapses padTabItem, and any entry makes it visible.
            if (Meta != null && Meta.Any())
            {
                visibility = Visibility.Visible;
            }
            else
            {
                visibility = Visibility.Collapsed;
            }

            tabItem.Visibility = visibility;
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
        {
            // Meta column widths are recomputed on every measure and arrange pass, using the width
            // left after the scroll bar.
            kineticGrid?.AdjustMetaColumnsWidth(Meta, GetAvailableGridWidth());
            return base.ArrangeOverride(arrangeBounds);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            kineticGrid?.AdjustMetaColumnsWidth(Meta, GetAvailableGridWidth());
            return base.MeasureOverride(constraint);
        }

        private double GetAvailableGridWidth()
        {
            // If the vertical scroll bar is visible, its system width is subtracted. For example,
            // 800 wide with a 17 wide bar leaves 783.
            var scrollBarWidth = metaScrollViewer != null && metaScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible ? SystemParameters.VerticalScrollBarWidth : 0;

            return ActualWidth - scrollBarWidth;
        }

        /// <summary>
        /// Begin editing the tapped cell.
        /// </summary>
        /// <param name="rangeInfo">The range info of the tapped cell.</param>
        private void HandleCellBeginEdit(GridRangeInfo rangeInfo)
        {
            // Cells of a Pad View matrix with only one cell are always read-only.
            if (PlateViewSingleMatrixEditEnabled)
            {
                // plateSelectedIndex indexes SupportedMeasurements.Matrices, so it must be in
                // range whenever single-matrix edit is enabled.
                var matrix = SupportedMeasurements.Matrices[plateSelectedIndex];
                if (matrix.Type == MatrixType.EndpointContainer)
                {
                    // Endpoint container matrices never enter edit mode here, and the tap is
                    // ignored.
                    return;
                }
            }

            gridView.BeginEdit(rangeInfo);
        }

        /// <summary>
        /// Copy cell data from the grid back to containers
        /// </summary>
        /// <remarks>This method also raises the ContainersChanged notification</remarks>
        private void ApplyCellValues(IReadOnlyList<CellValue> changedCells)
        {
            // An empty list returns before Containers is refreshed, so no change notification is
            // raised.
            if (!changedCells.Any())
            {
                return;
            }

            foreach (var changedCell in changedCells)
            {
                // Only point addresses are written back, and other changed cells are skipped.
                if (!changedCell.Address.IsPoint) // At first let's go with measured values only.
                {
                    continue;
                }

                // Values are parsed with the invariant culture, so "1.5" gives 1.5, while "1,5"
                // throws FormatException, which is not caught here.
                double newValue = double.Parse(changedCell.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
                var position = Containers.GetPosition(changedCell.Address);
                // The value at the point is replaced by a clone carrying the new number rather
                // than being changed in place.
                position[changedCell.Address.Point] = position[changedCell.Address.Point].CloneWithNewValue(newValue);
            }

            // isUpdatingSelection is true only while ContainersProperty is being set, for handlers
            // that react to that change.
            isUpdatingSelection = true;
            RefreshContainersProperty();
            isUpdatingSelection = false;

            // Cells is reread from the grid after the write-back.
            Cells = gridView.GetAutomationData();
        }

        private void RefreshContainersProperty()
        {
            // A new Containers instance is used because WPF raises no change when SetValue
            // receives the same reference.
            var updatedContainers = new Containers<double>(Containers, Containers.NamesOfMatrices);
            SetValue(ContainersProperty, updatedContainers);
        }

        private int? GetSelectedMatrixIndex()
        {
            // A null index means all matrices of a container are shown.
            if (PlateViewSingleMatrixEditEnabled)
            {
                // Force only the selected matrix perspective within a container.
                return plateSelectedIndex;
            }

            return null;
        }

        private void OnPadViewTextChanged(object sender, TextChangedEventArgs e)
        {
            Logger.Debug("MeasurementsEditor.PadViewTextBox text changed");
            // While isInitialized is true, text changes are ignored. Otherwise each change
            // restarts delayEngine.
            if (isInitialized)
            {
                return;
            }
            Logger.Debug("MeasurementsEditor.PadInputDelayEngine restarted");
            delayEngine.Restart();
        }

        private LayoutGridStyle CreateDataStyle(int? selectedMatrixIndex)
        {
            var layoutGridStyle = new LayoutGridStyle
            {
                IsReadOnly = IsReadOnly,
                ColorContentCells = isSyncingTabs,
                LayoutGridMode = isRefreshing ? LayoutGridMode.List : LayoutGridMode.Grid
            };
            // Matrix headers appear when DisplaySingleMatrixHeader or isRefreshing is set, or when
            // all matrices are shown and there is more than one. For example, with matrix 2 of 3
            // selected and both flags off, no headers appear.
            layoutGridStyle.IncludeMatrixHeaders = DisplaySingleMatrixHeader || (selectedMatrixIndex == null && Containers.NumMatrices > 1) || isRefreshing;
            return layoutGridStyle;
        }

        private LayoutGridStyle CreateFieldStyle()
        {
            var layoutGridStyle = new LayoutGridStyle
            {
                IsReadOnly = IsReadOnly || IsFieldDataReadOnly,
                ColorContentCells = isPadViewLoaded,
                LayoutGridMode = isLayoutChanging ? LayoutGridMode.List : LayoutGridMode.Grid,
                IncludeMatrixHeaders = true
            };
            return layoutGridStyle;
        }

        private void RedrawMeasurementsLayout()
        {
            if (SupportedMeasurements == null)
            {
                return;
            }

            // The grid is reset before the converter is assigned and rendering starts.
            gridView.Reset();
            // The converter gets one numerical formatting per matrix, in Matrices order.
            gridView.CellValueConverter = new NumericCellValidatorFormatter(
                SupportedMeasurements.Matrices.Select(item => item.NumericalFormatting).ToArray());

            int? selectedMatrixIndex = GetSelectedMatrixIndex();
            var layoutGridStyle = CreateDataStyle(selectedMatrixIndex);

            // The selector receives decimalSeparatorIndex and the matrix index. The selected data
            // also sizes the content below.
            var visualData = new LayoutVisualDataSelector<double>(Containers).SelectData(decimalSeparatorIndex, selectedMatrixIndex).ToArray();
            var contentSize = GridContentSizeExtensions.CreateContentSize<double>(Containers, visualData, layout.Width, layout.Height);
            // The coloring schema is chosen by decimalSeparatorIndex here, and by containerIndex
            // for the field grid.
            var styleProvider = new CommonDataStyleProvider(layout.GetColoringSchema(decimalSeparatorIndex));
            new LayoutRendererFactory(gridView, contentSize)
                .CreateNumeric(Containers, visualData, SupportedMeasurements.Matrices.Select(m => m.Type).ToArray())
                .Render(layoutGridStyle, styleProvider);

            Cells = gridView.GetAutomationData();
        }

        private void RedrawFieldLayout()
        {
            // The field converter gets one entry per field matrix, built by
            // GetFieldStringFormatting.
            dataFieldEditor.CellValueConverter = new StringCellValidatorFormatter(
                GetFieldStringFormatting().ToArray());

            var layoutGridStyle = CreateFieldStyle();

            // Field data is always selected across all matrices, because the matrix index is null.
            var visualData = new LayoutVisualDataSelector<string>(FieldContainers).SelectData(containerIndex, null).ToArray();
            var contentSize = GridContentSizeExtensions.CreateContentSize<string>(FieldContainers, visualData, layout.Width, layout.Height);
            var styleProvider = new CommonDataStyleProvider(layout.GetColoringSchema(containerIndex));

            dataFieldEditor.Reset();
            new LayoutRendererFactory(dataFieldEditor, contentSize)
                .CreateField(FieldContainers, visualData)
                .Render(layoutGridStyle, styleProvider);

            // FieldCells is refreshed only after rendering, so it reflects the new layout.
            FieldCells = dataFieldEditor.GetAutomationData();

            if (clearMenuItem2 != null)
            {
                // The clear menu item follows IsFieldDataReadOnly only and ignores IsReadOnly.
                clearMenuItem2.IsEnabled = !IsFieldDataReadOnly;
            }
        }

        /// <summary>
        /// Numeric field matrices get numeric string formatting, and every other field type gets
        /// none.
        /// </summary>
        private IEnumerable<StringMatrixFormattingType> GetFieldStringFormatting() => SupportedMeasurements.FieldMatrices.Select(m => m.FieldType == MatrixFieldType.Numeric ? StringMatrixFormattingType.Numeric : StringMatrixFormattingType.None);

        private void UpdateRowLabelText()
        {
            if (padStatusText != null)
            {
                // The row label is the container name followed by a colon, with no trailing space.
                padStatusText.Text = $"{GetContainerName()}:";
            }
        }

        private void UpdateColumnLabelText()
        {
            if (fieldStatusText != null)
            {
                // The column label is the container name followed by a colon and a trailing space.
                fieldStatusText.Text = $"{GetContainerName()}: ";
            }
        }

        private string GetContainerName()
        {
            // A null SupportedMeasurements is treated as false for both the plex and rack flags.
            return ContainerNamingHelper.GetContainerName(SupportedMeasurements?.UsePlexContainers ?? false, SupportedMeasurements?.IsRack ?? false);
        }
    }
}
