// Stand-in for SpreadsheetGear's WPF control (SpreadsheetGear2017.Windows.WPF, not served): a plain WPF control holding
// the workbook it shows, with the members our code and XAML use; it draws nothing, so no user selection, tab change,
// scroll or error event comes from it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear.Windows.Controls
{
    public class WorkbookView : Control, IDisposable
    {
        private readonly object viewLock = new object();
        private readonly Stack<object> heldLocks = new Stack<object>();
        private IWorkbook activeWorkbook;

        public WorkbookView()
        {
            // The view's own context menu (our code adds to and clears its items)
            ContextMenu = new ContextMenu();
        }

        public IWorkbook ActiveWorkbook
        {
            get => activeWorkbook;
            set => activeWorkbook = value;
        }

        public IWorkbookSet ActiveWorkbookSet => activeWorkbook?.WorkbookSet;

        public IWorkbookWindowInfo ActiveWorkbookWindowInfo => activeWorkbook?.WindowInfo;

        public ISheet ActiveSheet
        {
            get => activeWorkbook?.WindowInfo.ActiveSheet;
            set
            {
                if (activeWorkbook == null)
                    throw new InvalidOperationException("The view shows no workbook.");
                activeWorkbook.WindowInfo.ActiveSheet = value;
            }
        }

        public IWorksheet ActiveWorksheet => activeWorkbook?.WindowInfo.ActiveWorksheet;

        /// <summary>The index of the active sheet's tab (-1 while no workbook is shown).</summary>
        public int ActiveTabIndex
        {
            get => ActiveSheet?.Index ?? -1;
            set => ActiveSheet = activeWorkbook?.Sheets[value];
        }

        public bool AcceptKeyboardActiveOnEntry { get; set; }

        public IRange RangeSelection => activeWorkbook?.WindowInfo.RangeSelection;

        /// <summary>The shapes the user selected: none, since the stand-in shows nothing to select.</summary>
        public IShapeRange ShapeSelection => null;

        public bool AllowChartExplorer { get; set; } = true;
        public bool AllowRangeExplorer { get; set; } = true;
        public bool AllowShapeExplorer { get; set; } = true;
        public bool AllowWorkbookExplorer { get; set; } = true;
        public bool AllowWorkbookDesigner { get; set; } = true;
        public bool AllowEditCommands { get; set; } = true;

        public event ActiveTabChangedEventHandler ActiveTabChanged;
        public event ShowErrorEventHandler ShowError;
        public event ScrollPositionChangedEventHandler ScrollPositionChanged;
        public event RangeSelectionChangingEventHandler RangeSelectionChanging;
        public event RangeSelectionChangedEventHandler RangeSelectionChanged;
        public event ShapeSelectionChangedEventHandler ShapeSelectionChanged;

        /// <summary>Takes the lock of the shown workbook set (of the view itself while it shows none).</summary>
        public void GetLock()
        {
            var target = (object)ActiveWorkbookSet ?? viewLock;
            if (target is IWorkbookSet set)
                set.GetLock();
            else
                Monitor.Enter(target);
            heldLocks.Push(target);
        }

        public void ReleaseLock()
        {
            var target = heldLocks.Pop();
            if (target is IWorkbookSet set)
                set.ReleaseLock();
            else
                Monitor.Exit(target);
        }

        /// <summary>Lets the shown workbook go (the view shows none afterwards).</summary>
        public void Dispose()
        {
            activeWorkbook = null;
        }

        /// <summary>Copies the text of the selected cells to the clipboard (rows by lines, cells by tabs).</summary>
        public void Copy()
        {
            var range = RangeSelection;
            if (range == null)
                return;
            var text = new System.Text.StringBuilder();
            for (int row = 0; row < range.RowCount; row++)
            {
                for (int column = 0; column < range.ColumnCount; column++)
                {
                    if (column > 0)
                        text.Append('\t');
                    text.Append(range[row, column].Text);
                }
                text.AppendLine();
            }
            System.Windows.Clipboard.SetText(text.ToString());
        }

        protected virtual void OnShapeSelectionChanged(ShapeSelectionChangedEventArgs e) => ShapeSelectionChanged?.Invoke(this, e);
        protected virtual void OnActiveTabChanged(ActiveTabChangedEventArgs e) => ActiveTabChanged?.Invoke(this, e);
        protected virtual void OnShowError(ShowErrorEventArgs e) => ShowError?.Invoke(this, e);
        protected virtual void OnScrollPositionChanged(ScrollPositionChangedEventArgs e) => ScrollPositionChanged?.Invoke(this, e);
        protected virtual void OnRangeSelectionChanging(RangeSelectionChangingEventArgs e) => RangeSelectionChanging?.Invoke(this, e);
        protected virtual void OnRangeSelectionChanged(RangeSelectionChangedEventArgs e) => RangeSelectionChanged?.Invoke(this, e);
    }

    public delegate void ActiveTabChangedEventHandler(object sender, ActiveTabChangedEventArgs e);

    public delegate void ShowErrorEventHandler(object sender, ShowErrorEventArgs e);

    public delegate void ScrollPositionChangedEventHandler(object sender, ScrollPositionChangedEventArgs e);

    public delegate void RangeSelectionChangingEventHandler(object sender, RangeSelectionChangingEventArgs e);

    public delegate void RangeSelectionChangedEventHandler(object sender, RangeSelectionChangedEventArgs e);

    public delegate void ShapeSelectionChangedEventHandler(object sender, ShapeSelectionChangedEventArgs e);

    public class ActiveTabChangedEventArgs : EventArgs
    {
        public ActiveTabChangedEventArgs(ISheet sheet)
        {
            Sheet = sheet;
        }

        public ISheet Sheet { get; }
    }

    public class ShowErrorEventArgs : EventArgs
    {
        public ShowErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
        public bool Handled { get; set; }
    }

    public class ScrollPositionChangedEventArgs : EventArgs
    {
    }

    public class RangeSelectionChangingEventArgs : CancelEventArgs
    {
        public RangeSelectionChangingEventArgs(IRange rangeSelection)
        {
            RangeSelection = rangeSelection;
        }

        public IRange RangeSelection { get; }
    }

    public class ShapeSelectionChangedEventArgs : EventArgs
    {
        public ShapeSelectionChangedEventArgs(IShapeRange shapeSelection)
        {
            ShapeSelection = shapeSelection;
        }

        public IShapeRange ShapeSelection { get; }
    }

    public class RangeSelectionChangedEventArgs : EventArgs
    {
        public RangeSelectionChangedEventArgs(IRange rangeSelection)
        {
            RangeSelection = rangeSelection;
        }

        public IRange RangeSelection { get; }
    }

    /// <summary>The view's vertical scroll bars (none are shown by the stand-in).</summary>
    public class VerticalScrollbarsPresenter : Control
    {
    }

    /// <summary>The view's horizontal scroll bars (none are shown by the stand-in).</summary>
    public class HorizontalScrollbarsPresenter : Control
    {
    }
}
