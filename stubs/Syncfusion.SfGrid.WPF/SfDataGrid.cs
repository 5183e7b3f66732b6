// Stand-in for Syncfusion.SfGrid.WPF (not served): a plain WPF control with the members our code and XAML use; it renders nothing of its own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Syncfusion.Data;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Grid")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Controls.DataPager")]

namespace Syncfusion.UI.Xaml.Grid
{
    public enum AutoFitMode
    {
        Default,
        SmartFit,
        AutoWithLastColumnFill
    }

    public class GridColumn : DependencyObject
    {
        public string MappingName { get; set; }

        public string HeaderText { get; set; }

        public bool IsHidden { get; set; }
    }

    public class GridTextColumn : GridColumn
    {
    }

    public class Columns : ObservableCollection<GridColumn>
    {
    }

    public class GridQueryBounds
    {
    }

    public class GridRowSizingOptions
    {
        public AutoFitMode AutoFitMode { get; set; }

        public List<string> ExcludeColumns { get; set; } = new List<string>();
    }

    public class QueryRowHeightEventArgs : EventArgs
    {
        public int RowIndex { get; set; }

        public double Height { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void QueryRowHeightEventHandler(object sender, QueryRowHeightEventArgs e);

    public class GridColumnSizer
    {
        public Thickness Margin { get; set; }

        public bool AllowMeasureTextByFormattedText { get; set; }

        public AutoFitMode AutoFitMode { get; set; }

        // The stand-in measures nothing: it reports no auto height, so the grid keeps its own row height.
        public bool GetAutoRowHeight(int rowIndex, GridRowSizingOptions options, out double rowHeight)
        {
            rowHeight = 0;
            return false;
        }

        protected virtual TextBlock GetTextBlock(GridColumn column, object record, GridQueryBounds queryBounds)
        {
            return new TextBlock { Margin = Margin };
        }
    }

    [ContentProperty("Columns")]
    public class SfDataGrid : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(SfDataGrid));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public bool AutoGenerateColumns { get; set; }

        public Columns Columns { get; set; } = new Columns();

        public GridColumnSizer GridColumnSizer { get; set; } = new GridColumnSizer();

        public ObservableCollection<SortComparer> SortComparers { get; } = new ObservableCollection<SortComparer>();

        public event QueryRowHeightEventHandler QueryRowHeight;
    }
}

namespace Syncfusion.UI.Xaml.Grid.Helpers
{
    public class RowHeightManager
    {
        public void Reset()
        {
        }
    }

    public class VisualContainer
    {
        public RowHeightManager RowHeightManager { get; } = new RowHeightManager();

        public void InvalidateMeasureInfo()
        {
        }
    }

    public static class GridHelper
    {
        public static VisualContainer GetVisualContainer(SfDataGrid grid)
        {
            return new VisualContainer();
        }
    }
}

namespace Syncfusion.UI.Xaml.Controls.DataPager
{
    public class SfDataPager : Control
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(IEnumerable), typeof(SfDataPager));

        public static readonly DependencyProperty PagedSourceProperty = DependencyProperty.Register("PagedSource", typeof(IEnumerable), typeof(SfDataPager));

        public IEnumerable Source
        {
            get { return (IEnumerable)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        // The stand-in pages nothing: the paged source is the whole source.
        public IEnumerable PagedSource => Source;
    }
}
