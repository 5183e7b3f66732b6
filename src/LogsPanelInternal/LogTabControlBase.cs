/*
 * Holds a pair of tabs, calculation and error, resolved from the container, tracks the selected
 * tab with change notification, and disposes both tabs together. Subclasses fix the two tab types
 * and fill the tabs in their constructors through CalcLogTab and ErrorLogTab.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using NormeRex.Desktop.Controls.TabControl;
using NormeRex.PlugIns;

namespace LogsPanelInternal
{
  internal abstract class LogTabControlBase<TCalcLog, TErrorLog> : ViewModelBase, ITabControlViewModel
    where TCalcLog : ITabViewModel
    where TErrorLog : ITabViewModel
  {
    private readonly TCalcLog _calculationLogsTab;
    private readonly TErrorLog _errorLogsTab;

    /// <summary>
    /// Starts as null, so no tab is selected until SelectedTab is set.
    /// </summary>
    private ITabViewModel _selectedTab;
    private readonly IReadOnlyList<ITabViewModel> _tabs;

    protected LogTabControlBase(IDependencyContainer container)
    {
      // Both tabs are resolved once here, and the array order fixes index 0 as the calculation tab
      // and index 1 as the error tab.
      _calculationLogsTab = container.Resolve<TCalcLog>();
      _errorLogsTab = container.Resolve<TErrorLog>();

      _tabs = new ITabViewModel[] { CalcLogTab, ErrorLogTab };
    }

    protected TCalcLog CalcLogTab => _calculationLogsTab;
    protected TErrorLog ErrorLogTab => _errorLogsTab;
    
    public ITabViewModel SelectedTab
    {
      get => _selectedTab;
      set => Set(ref _selectedTab, value);
    }

    public IEnumerable<ITabViewModel> Tabs => _tabs;

    public void SelectErrorLogTab()
    {
      // Depends on the error tab being at index 1 of the array built in the constructor.
      SelectedTab = _tabs[1];
    }

    public void Dispose()
    {
      foreach (var tab in Tabs) tab.Dispose();
    }
  }
}
