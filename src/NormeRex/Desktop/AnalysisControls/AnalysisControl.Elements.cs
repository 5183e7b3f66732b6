using System.Windows.Controls;
using Charting;
using NormeRex.Desktop.AnalysisControls.UserControls;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals;

namespace NormeRex.Desktop.AnalysisControls
{
    /// <summary>
    /// The named elements of AnalysisControl.xaml, which the connector (AnalysisControl.ConnectorAndSurface.xaml.cs, IComponentConnector.Connect)
    /// sets.
    /// </summary>
    public partial class AnalysisControl
    {
        internal ColumnDefinition LayoutColumn;
        internal SciChartSurface ChartSurface;
        internal LegendModifier ChartLegend;
        internal SubsetSelectorModifier DataSelector;
        internal PointSelectionModifier ChartSettings;
        internal AnnotationCollection2 chartModifier;
        internal ComboBox SeriesComboBox;
        internal ComboBox AxisComboBox;
        internal ListBox CurveListBox;
        internal DescriptionPanel DescriptionPanel;
        internal Border ChartBorder;
        internal ListView SeriesListView;
    }
}
