/*
 * Declares a disposable grid control that shows cells addressed by DataPointReference, takes edits
 * and pastes, and reports changes and selection through events. Callers fill it with SetCell,
 * clear it with Reset, and drive editing with BeginEdit and EndEdit. Formatting and tooltips are
 * supplied from outside through CellValueConverter and TooltipProvider.
 */
using Syncfusion.Windows.Controls.Grid;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid
{
    public interface ILayoutVisual: IDisposable
    {
        LayoutVisualPointAddresses Addresses { get; }

        IReadOnlyList<GridRangeInfo> SelectedRanges { get; }

        bool IsEnabled { get; set; }

        bool HorizontalPixelScroll { get; set; }

        bool VerticalPixelScroll { get; set; }

        bool AllowDragColumns { get; set; }

        FontFamily FontFamily { get; set; }

        ContextMenu ContextMenu { get; set; }

        LayoutGridManagement.Formatting.ICellValidatorFormatter CellValueConverter { get; set; }

        ITooltipProvider TooltipProvider { get; set; }

        void Reset();

        void SetCell(Cell cell);

        void BeginEdit(GridRangeInfo range);

        void EndEdit();

        void Paste(DataPointReference matrixReference, IReadOnlyList<string> values);

        /// <summary>
        /// Each tuple holds an object, a System.Drawing color, two integers, a string and a flag;
        /// the meaning of each slot is set by the implementation.
        /// </summary>
        List<Tuple<object, System.Drawing.Color, int, int, string, bool>> GetAutomationData();

        event Action<CellValue> CellDataChanged;

        event Action<IReadOnlyList<CellValue>> CellsDataChanged;

        event Action<GridRangeInfo> SelectionChanged;

        event Action<DataPointReference> ContextMenuOpening;
    }
}
