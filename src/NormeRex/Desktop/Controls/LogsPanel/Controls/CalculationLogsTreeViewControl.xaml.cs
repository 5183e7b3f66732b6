/*
 * Tree-view control for calculation logs that exposes Logs and IsTimestampsEnabled as dependency
 * properties, so both can be bound from a view model.
 */
using System.Windows;
using System.Windows.Controls;
using LogsPanelInternal;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Controls.LogsPanel.Controls
{
    /// <summary>
    /// Interaction logic for CalculationLogsTreeViewControl.xaml
    /// </summary>
    public partial class CalculationLogsTreeViewControl
    {
        /// <summary>
        /// The default is one CalculationLogs instance created at registration and shared by every
        /// control until Logs is set. Changes to the value go to
        /// PropertyChangedCallbackHolder.Callback.
        /// </summary>
        public static readonly DependencyProperty LogsProperty =
            DependencyProperty.Register("Logs", typeof(CalculationLogs), typeof(CalculationLogsTreeViewControl),
                new PropertyMetadata(new CalculationLogs(), PropertyChangedCallbackHolder.Callback));
        
        /// <summary>
        /// Timestamps are off by default, and changing them raises no callback here.
        /// </summary>
        public static readonly DependencyProperty IsTimestampsEnabledProperty =
            DependencyProperty.Register("IsTimestampsEnabled", typeof(bool), typeof(CalculationLogsTreeViewControl),
                new PropertyMetadata(false));

        public CalculationLogsTreeViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These wrappers only call GetValue and SetValue, and bindings skip them, so logic placed
        /// here would not run for bound changes.
        /// </summary>
        public CalculationLogs Logs
        {
            get => (CalculationLogs) GetValue(LogsProperty);
            set => SetValue(LogsProperty, value);
        }

        public bool IsTimestampsEnabled
        {
            get => (bool) GetValue(IsTimestampsEnabledProperty);
            set => SetValue(IsTimestampsEnabledProperty, value);
        }
    }
}
