/*
 * Resolves the control's WPF template parts into fields, keeps the pad text and the parsed
 * Containers in step, and handles editing in the field grid: selection, value changes, validation,
 * clipboard paste and defaults. Each binder swaps in the new template part and moves event
 * handlers from the old instance to the new one. Pad text changes are parsed on the dispatcher
 * into new Containers and a fresh FieldContainers snapshot. Three flags coordinate re-entrant
 * work: isInitialized keeps UpdatePadText from rewriting the text box during a parse, isFlagging
 * marks FieldContainers as suspended while it is being replaced, and suppressPlateViewChange
 * brackets the Containers swap.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Tools.Controls;

using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.LayoutGrid;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.MeasurementsEditor
{
    public partial class MeasurementsEditor : DiCustomControl, Charting.IContainerSelector, IDisposable
    {
        // Private methods
        void BindChartTemplateParts()
        {
            // Every lookup uses `as`, so a part that is missing or has another type leaves its
            // field null, and the code below null-checks before use.
            fieldTabItem = GetTemplateChild("KineticGridTab") as TabItemExt;

            kineticViewPanel = GetTemplateChild("KineticViewPanel") as Panel;

            ReloadChartTabIfSelected();

            chartPanel = GetTemplateChild("ChartTabPlateSelectionPanel") as Panel;

            // Detaching from the previous combo before it is replaced means a combo from an
            // earlier template application no longer raises the selection handlers after the
            // template is reapplied.
            if (fieldPlateSelector != null)
            {
                fieldPlateSelector.SelectionChanged -= OnChartTabPlateComboSelectionChanged;
            }

            fieldPlateSelector = GetTemplateChild("ChartTabPlateSelectionCombo") as ComboBox;

            if (fieldPlateSelector != null)
            {
                fieldPlateSelector.SelectionChanged += OnChartTabPlateComboSelectionChanged;
            }

            if (metaSelector != null)
            {
                metaSelector.SelectionChanged -= OnChartTabMatrixComboSelectionChanged;
            }

            metaSelector = GetTemplateChild("ChartTabMatrixSelectionCombo") as ComboBox;

            if (metaSelector != null)
            {
                metaSelector.SelectionChanged += OnChartTabMatrixComboSelectionChanged;
            }

            fieldStatusText = GetTemplateChild("ChartTabComboboxDescription") as TextBlock;

            UpdateColumnLabelText();
        }

        void BindMetaTemplateParts()
        {
            padTabItem = GetTemplateChild("MetaTab") as TabItemExt;

            UpdateMetaTabVisibility();

            metaScrollViewer = GetTemplateChild("MetaViewScrollViewer") as ScrollViewer;

            kineticGrid = GetTemplateChild("MetaGrid") as GridControl;
        }

        void BindSourceTemplateParts()
        {
            chartTabItem = GetTemplateChild("SourceTab") as TabItemExt;

            UpdateSourceTabVisibility();

            sourceTextView = GetTemplateChild("SourceTextEditor") as TextView;

            if (sourceTextView != null)
            {
                // A reapplied template yields a new text view, so the font has to be set on each
                // lookup.
                sourceTextView.FontFamily = DataFontFamily;
            }

            // The same detach-then-attach pattern as the combos, applied to both workbook events.
            if (workbookView != null)
            {
                workbookView.ShowError -= SourceWorkbookOnShowError;
                workbookView.ActiveTabChanged -= SourceWorkbookOnActiveTabChanged;
            }

            workbookView = GetTemplateChild("SourceCellsView") as SpreadsheetGear.Windows.Controls.WorkbookView;

            if (workbookView != null)
            {
                workbookView.ShowError += SourceWorkbookOnShowError;
                workbookView.ActiveTabChanged += SourceWorkbookOnActiveTabChanged;
            }
        }

        void BindContainerIdsTemplateParts()
        {
            sourceTabItem = GetTemplateChild("ContainerIDsTab") as TabItemExt;

            UpdateContainerIdsTabVisibility();

            containerIdsEditor = GetTemplateChild("ContainerIDsEditor") as ContainerIdsEditor;

            UpdateContainerHeaders();

            if (containerIdsEditor != null)
            {
                // The read-only flag and the container collection are pushed into the editor right
                // after the lookup, so a newly templated editor starts in step with the control's
                // current state.
                containerIdsEditor.IsReadOnly = IsContainerIDsReadOnly;

                containerIdsEditor.Containers = ContainerCollection;
            }
        }

        private void OnPadTextChanged(object obj)
        {
            // Changes that arrive before the pad text box is bound are ignored, and the parse
            // itself is marshalled to the dispatcher.
            if (padViewTextBox == null)
            {
                return;
            }

            InvokeOnDispatcher(ExecutePadTextChanged);
        }

        private void ExecutePadTextChanged()
        {
            // While this flag is set, UpdatePadText leaves the text box alone, so the text being
            // parsed is not overwritten by reformatted output.
            isInitialized = true;

            Logger.Debug($"{nameof(MeasurementsEditor)}.{nameof(ExecutePadTextChanged)} invoked", (string)null);

            // Any pending grid edit is committed before FieldContainers is snapshotted; the parse
            // then works on the copy, and a null FieldContainers stays null.
            CommitDataFieldEdit();

            var fieldContainers = CloneFieldContainers(FieldContainers);

            // A missing Layout, empty text or a failed parse all produce the same error summary
            // and leave Containers unchanged.
            if ((Layout == null) || string.IsNullOrEmpty(padViewTextBox.Text) || !TryParseMeasurements(padViewTextBox.Text, out var newContainers, Containers, fieldContainers))
            {
                HasPadViewErrors = true;

                PadViewErrorSummary = MeasurementsErrorMessage;
            }
            else
            {
                HasPadViewErrors = false;

                // The Containers swap and the multi-plate flag update are bracketed by
                // suppressPlateViewChange; for example, parsing two containers sets
                // IsMultiplePlateView to true.
                suppressPlateViewChange = true;

                Containers = newContainers;

                SetCurrentValue(IsMultiplePlateViewProperty, newContainers.Count > 1);

                suppressPlateViewChange = false;

                if (fieldContainers != null)
                {
                    // Passing true for the override means isFlagging is neither checked nor
                    // toggled, so the snapshot replaces FieldContainers even while the grid is
                    // suspended.
                    SetFieldContainers(fieldContainers, true, true);
                }
            }

            isInitialized = false;
        }

        bool IsVisibleInWindow()
        {
            return (IsVisibleInWindow(this, Window.GetWindow(this)));
        }

        static bool IsVisibleInWindow(FrameworkElement child, FrameworkElement parent)
        {
            // The control counts as visible when it is shown and a corner lies inside the window.
            // For a window of 800x600 and a 100x40 control at (-50,-20), the top-left is outside
            // but the bottom-right (50,20) is inside, so the result is true. A control spanning
            // from (-10,-10) to (900,700) gives false.
            if (!child.IsVisible || (parent == null))
            {
                return false;
            }

            // The rectangle of the control.
            var controlBounds = child.TransformToAncestor(parent).TransformBounds(new Rect(0.0, 0.0, child.ActualWidth, child.ActualHeight));

            var parentBounds = new Rect(0.0, 0.0, parent.ActualWidth, parent.ActualHeight);

            if (!parentBounds.Contains(controlBounds.TopLeft))
            {
                return parentBounds.Contains(controlBounds.BottomRight);
            }

            return true;
        }

        void UpdatePadText()
        {
            if (padViewTextBox != null)
            {
                // The update is skipped while isInitialized is already set, as it is during a
                // parse, and the flag is also set around this assignment.
                if (!isInitialized)
                {
                    isInitialized = true;

                    padViewTextBox.Text = FormatPadViewData();

                    isInitialized = false;
                }
            }
        }

        void UpdateContainerVisibility()
        {
            if (Containers == null)
            {
                return;
            }

            if (platePlateSelectionPanel != null)
            {
                // The plate panel appears only when there are at least two containers. The subset
                // panel also needs UsePlexContainers to be true, so a null SupportedMeasurements
                // collapses it.
                platePlateSelectionPanel.Visibility = Containers.NumContainers > 1 ? Visibility.Visible : Visibility.Collapsed;
            }

            if (containerSubsetPanel != null)
            {
                containerSubsetPanel.Visibility = (Containers.NumContainers > 1) && SupportedMeasurements?.UsePlexContainers is true ? Visibility.Visible : Visibility.Collapsed;
            }

            UpdateContainerSelectorVisibility();
        }

        void UpdateFieldPanelVisibility()
        {
            if (fieldViewPanel != null)
            {
                // With a null SupportedMeasurements or FieldMatrices, the lifted `> 1` comparison
                // is false and the panel collapses.
                fieldViewPanel.Visibility = PlateViewSingleMatrixEditEnabled && (SupportedMeasurements?.FieldMatrices?.Length > 1) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        void BeginFieldEdit(GridRangeInfo range)
        {
            // Nothing happens, not even BeginEdit, unless isLayoutChanging is set.
            if (!isLayoutChanging)
            {
                return;
            }

            var selectedRanges = dataFieldEditor.SelectedRanges;

            if (selectedRanges.Any())
            {
                List<uint> fieldContainersIndexes = new List<uint>();

                // Each cell range adds every row from Top to Bottom as a container index, so rows
                // 2 to 4 give 2, 3 and 4. Overlapping ranges can repeat an index. If no cell range
                // exists, the previous selection is kept.
                foreach (var gridRange in selectedRanges)
                {
                    if (gridRange.IsCells)
                    {
                        for (int point = gridRange.Top; point <= gridRange.Bottom; point++)
                        {
                            fieldContainersIndexes.Add((uint)point);
                        }
                    }
                }

                if (fieldContainersIndexes.Any())
                {
                    SelectedFieldContainerIndexes = fieldContainersIndexes;
                }

                // A column or whole-table selection overrides the row list with every position
                // counted from 1; for example, NumPositions 3 gives 1, 2 and 3.
                if (selectedRanges.Any(gridRange => gridRange.IsCols || gridRange.IsTable))
                {
                    SelectedFieldContainerIndexes = Enumerable.Range(1, FieldContainers.NumPositions).Select(i => (uint)i).ToList();
                }
            }

            dataFieldEditor.BeginEdit(range);
        }

        void SetSelectedDataPoint(DataPointReference dataPointReference)
        {
            selectedDataPoint = dataPointReference;
        }

        void ApplyCellValues2(IReadOnlyList<CellValue> cellValues)
        {
            if (!cellValues.Any())
            {
                return;
            }

            foreach (var cellValue in cellValues)
            {
                // Only point addresses are applied, and each one replaces the entry in place with
                // a clone that carries the new value.
                if (cellValue.Address.IsPoint)
                {
                    var position = FieldContainers.GetPosition(cellValue.Address);

                    position[cellValue.Address.Point] = position[cellValue.Address.Point].CloneWithNewValue(cellValue.Value);
                }
            }

            var fieldContainers = CloneFieldContainers(FieldContainers);

            // This replacement is skipped while suspended, so FieldCells is refreshed from the
            // grid afterwards either way.
            SetFieldContainers(fieldContainers, true, false);

            FieldCells = dataFieldEditor.GetAutomationData();
        }

        void ValidateFieldValue(CellValue cellValue)
        {
            if (cellValue.Address == null)
            {
                return;
            }

            // Text matrices accept any value. Other matrices need a float in the current culture,
            // so "1,5" is valid only where the comma is the decimal separator.
            var matrix = SupportedMeasurements.FieldMatrices[cellValue.Address.Matrix];

            if ((matrix.FieldType == MatrixFieldType.Text) || double.TryParse(cellValue.Value, NumberStyles.Float, CultureInfo.CurrentCulture, out _))
            {
                HasFieldErrors = false;

                FieldErrorSummary = string.Empty;

                return;
            }

            HasFieldErrors = true;

            FieldErrorSummary = string.Format(FieldDataErrorMessage, matrix.Name);
        }

        bool IsFieldContainersInSuspendState { get => isFlagging; }

        static FieldContainers CloneFieldContainers(FieldContainers fieldContainers)
        {
            // A null input gives null, and the copy keeps the matrix names.
            if (fieldContainers != null)
            {
                return new FieldContainers(fieldContainers, fieldContainers.NamesOfMatrices);
            }

            return null;
        }

        void SetFieldContainers(FieldContainers newFieldContainers, bool doForceReplace = true, bool doOverrideSuspendState = false)
        {
            // When doForceReplace is false, nothing happens. Without the override, a suspended
            // state skips the replacement, and otherwise isFlagging is raised during the
            // assignment so suspend-aware code such as FillFieldDefaults and UpdateItemControls
            // stays out. With the override, the flag is left as it was.
            if (doForceReplace)
            {
                if (IsFieldContainersInSuspendState && !doOverrideSuspendState)
                {
                    return;
                }

                if (!doOverrideSuspendState)
                {
                    isFlagging = true;
                }

                FieldContainers = newFieldContainers;

                if (!doOverrideSuspendState)
                {
                    isFlagging = false;
                }

                FieldCells = dataFieldEditor?.GetAutomationData() ?? null;
            }
        }

        void PasteFromClipboard()
        {
            if (dataFieldEditor == null)
            {
                return;
            }

            var text = Clipboard.GetText();

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // Splitting on both CR and LF and dropping empty entries gives one line per row for
            // CRLF text and also discards blank lines. The result is capped at NumPositions, so
            // "1\r\n2\r\n\r\n3" with two positions yields "1" and "2".
            var lines = text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Take(FieldContainers.NumPositions).ToList();

            var matrix = SupportedMeasurements.FieldMatrices[selectedDataPoint.Matrix];

            for (int index = 0; index < lines.Count; index++)
            {
                lines[index] = lines[index].TrimEnd();

                // Lines are trimmed at the end first. For numeric matrices, the first line that
                // does not parse aborts the paste, and nothing reaches the grid.
                if (matrix.FieldType == MatrixFieldType.Numeric)
                {
                    if (!double.TryParse(lines[index], NumberStyles.Float, CultureInfo.CurrentCulture, out _))
                    {
                        HasFieldErrors = true;

                        FieldErrorSummary = string.Format(FieldDataErrorMessage, matrix.Name);

                        return;
                    }
                }
            }

            dataFieldEditor.Paste(selectedDataPoint, lines);

            HasFieldErrors = false;

            FieldErrorSummary = string.Empty;
        }

        void FillFieldDefaults()
        {
            if (IsFieldContainersInSuspendState)
            {
                return;
            }

            // The default is "0" for numeric matrices and empty otherwise, repeated once for each
            // of Containers.NumPositions.
            var defaultValue = SupportedMeasurements.FieldMatrices[selectedDataPoint.Matrix].FieldType == MatrixFieldType.Numeric ? "0" : "";

            dataFieldEditor.Paste(selectedDataPoint, Enumerable.Repeat(defaultValue, Containers.NumPositions).ToArray());
        }

        void UpdateFieldVisibility()
        {
            if (containerIdsTabItem != null)
            {
                // The tab is shown only while FieldContainers exists.
                containerIdsTabItem.Visibility = (FieldContainers == null) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        void UpdateItemControls()
        {
            // This is skipped during suspension. containerIndex and isPreviewing are passed by
            // ref, so the selector can update them.
            if ((containerSelector == null) || (FieldContainers == null) || isFlagging)
            {
                return;
            }

            var indexedItems = CreateIndexedItems<string>(FieldContainers);

            containerSelector.UpdateItemControlCollection(indexedItems, ref containerIndex, ref isPreviewing);
        }
    }
}
