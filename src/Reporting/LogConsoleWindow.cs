/*
 * Hosts a log grid whose view model is picked from the resolved console configuration: audit-trail
 * consoles use an AuditTrailReport, others a LoginLogProvider, both driven through
 * ISessionHandler. Construction hides columns by console type, installs a custom column sizer and
 * bases auto row heights on one column's text, with a minimum of 32. On load the grid gets a
 * timestamp sort comparer and the session starts. Applying the filter either shows the view
 * model's status message or stops the session. Status changes are shown in an error box on the UI
 * thread, and the window then closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NormeRex.Desktop.Controls;
using NormeRex.PlugIns;
using NormeRex.Security.Common.UI.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Logs.UI.ViewModels;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Helpers;

namespace Reporting
{
	internal partial class LogConsoleWindow: MonitoredWindow
	{
		private const int DefaultCalculatedCellValue = 32;
		private const string MessageBoxTitle = "NormeRex Security Management";

		private readonly ILogsConsoleConfiguration m_Configuration;

		private readonly GridRowSizingOptions m_CellSizingOptions = new GridRowSizingOptions
		{
			AutoFitMode = AutoFitMode.SmartFit
		};

		public LogConsoleWindow(IDependencyContainer container)
			: this()
		{
			if (container == null)
				throw new ArgumentNullException("container");

			Container = container;

			// Must be assigned before GetViewModel and SetColumnVisibility, which read it through
			// the Configuration property.
			m_Configuration   = container.Resolve<ILogsConsoleConfiguration>();
			DataContext       = GetViewModel(container);
			ViewModel.StatusChanged += ViewModel_OnErrorOccured;

			LogGrid.QueryRowHeight += DataGridOnQueryRowHeight;

			SetColumnVisibility(Configuration.ConsoleType);

			LogGrid.GridColumnSizer = GetColumnSizer();
		}

		private LogConsoleWindow()
		{
			InitializeComponent();

			ControlBox.SetHasMaximizeButton(this, true);
			ControlBox.SetHasMinimizeButton(this, false);

			Filter.ApplyAction += FilterControl_OnApplyAction;
			Loaded += OnLoaded;
		}

		private ILogsConsoleConfiguration Configuration => m_Configuration;

		private LogConsoleType ConsoleType => Configuration.ConsoleType;

		private ISessionHandler ViewModel => (ISessionHandler)DataContext;

		protected override void OnStateChanged(EventArgs e)
		{
			base.OnStateChanged(e);

			var container = GridHelper.GetVisualContainer(LogGrid);
			// Drops cached row heights and remeasures, so rows are sized again after maximizing or
			// restoring.
			container.RowHeightManager.Reset();
			container.InvalidateMeasureInfo();
		}

		private object GetViewModel(IDependencyContainer container)
		{
			// Any type other than AuditTrail gets LoginLogProvider here, but SetColumnVisibility
			// then throws for anything except AuditTrail and LoginLog.
			return Configuration.ConsoleType != LogConsoleType.AuditTrail
				? container.Resolve<LoginLogProvider>()
				: container.Resolve<AuditTrailReport>();
		}

		private void SetColumnVisibility(LogConsoleType type)
		{
			switch (type)
			{
				case LogConsoleType.AuditTrail:
					SecondaryColumn.IsHidden       = true;
					TertiaryColumn.IsHidden    = true;
					// Excludes every column except the primary one, so row height is measured only
					// from that column's text.
					m_CellSizingOptions.ExcludeColumns = GetColumnMappingNames(PrimaryColumn.HeaderText).ToList();
					break;
				case LogConsoleType.LoginLog:
					PrimaryColumn.IsHidden = true;
					m_CellSizingOptions.ExcludeColumns = GetColumnMappingNames(TertiaryColumn.HeaderText).ToList();
					break;
				default: throw new ArgumentOutOfRangeException(nameof(type), type,  null);
			}
		}

		private IReadOnlyList<string> GetColumnMappingNames(string headerText)
		{
			return LogGrid
				.Columns
				.Where(c => !c.HeaderText.Equals(headerText))
				.Select(c => c.MappingName)
				.ToList();
		}
		private GridColumnSizer GetColumnSizer()
		{
			return new TextBlockMarginColumnSizer
			{
				AllowMeasureTextByFormattedText = false,
				AutoFitMode                     = AutoFitMode.SmartFit
			};
		}


		private void DataGridOnQueryRowHeight(object sender, QueryRowHeightEventArgs e)
		{
			// When no auto height is computed, the event stays unhandled and the grid keeps its
			// own height.
			if (!LogGrid.GridColumnSizer.GetAutoRowHeight(e.RowIndex, m_CellSizingOptions, out var rowHeight))
				return;

			// A computed height of 20 becomes 32, while 45 stays 45.
			e.Height = rowHeight >= DefaultCalculatedCellValue ? rowHeight : DefaultCalculatedCellValue;
			e.Handled = true;
		}

		private void ViewModel_OnErrorOccured(object sender, string errorMessage)
		{
			// The event may be raised off the UI thread, so the message box is marshalled through
			// the dispatcher.
			Dispatcher.Invoke(() => ShowError(errorMessage));
		}

		private void ShowError(string errorMessage)
		{
			var result = MessageBox.Show(this, errorMessage, MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
			Close();
		}

		private async void OnLoaded(object sender, RoutedEventArgs e)
		{
			var sortComparer = new SortComparer
			{
				PropertyName = "FormattedTimeStamp",
				Comparer = OperationViewModelBase.GetTimeStampComparer()
			};

			LogGrid.SortComparers.Add(sortComparer);

			await ViewModel.StartAsync();
		}


		private void OnOKButtonClick(object sender, RoutedEventArgs e)
		{
			// Sets the result only while it is still null.
			DialogResult ??= true;
		}

		private async void FilterControl_OnApplyAction()
		{
			var message = ViewModel.GetStatus();
			// A non-null status is shown on the filter and StopAsync is skipped.
			if (message != null)
			{
				Filter.ShowError(message);
				return;
			}

			await ViewModel.StopAsync();
		}
	}
}
