/*
 * Shared base for log tabs. It resolves a filter and a formatter from the container, holds the
 * most recently loaded logs and turns them into Content by filtering at the level each subclass
 * sets in FilterLogLevel. LoadXmlLogs must come before any CreateContent call, because
 * CreateContent reads XmlLogs.Logs.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Packages;
using System.Linq;
using Xml = NormeRex.Data.Xml;

namespace LogsPanelInternal
{
  internal abstract class CalculationLogsTabBase : LogViewModelBase<Xml.CalculationLogs>
  {
    private IXmlLogs xmlLogs;
    private readonly ICalculationLogsFilter calculationLogsFilter;
    private readonly ICalculationLogsFormatter calculationLogsFormatter;
    private Xml.CalculationLogLevel filterLogLevel;

    protected CalculationLogsTabBase(IDependencyContainer container) : base(container)
    {
      calculationLogsFilter = Container.Resolve<ICalculationLogsFilter>();
      calculationLogsFormatter = Container.Resolve<ICalculationLogsFormatter>();
    }

    protected IXmlLogs XmlLogs { get => xmlLogs; private set => xmlLogs = value; }
    
    protected ICalculationLogsFilter CalculationLogsFilter => calculationLogsFilter;
    
    protected ICalculationLogsFormatter CalculationLogsFormatter => calculationLogsFormatter;

    protected Xml.CalculationLogLevel FilterLogLevel { get => filterLogLevel; set => filterLogLevel = value; }

    public void LoadXmlLogs(IXmlLogs _xmlLogs)
    {
      XmlLogs = _xmlLogs;
      // Each load replaces Content right away with the new logs, filtered at the current level.
      Content = CreateContent();
    }

    protected override Xml.CalculationLogs CreateContent()
    {
      var calculationLogs = XmlLogs.Logs;

      // A null log list and an empty one are treated the same way: both give a new empty
      // CalculationLogs, and the filter is not called.
      if (calculationLogs.Logs?.Any() != true)
      {
        return new Xml.CalculationLogs();
      }
      else
      {
        return CreateContent(calculationLogs);
      }
    }

    private Xml.CalculationLogs CreateContent(Xml.CalculationLogs logs)
    {
      return CalculationLogsFilter.Filter(logs, FilterLogLevel);
    }
  }
}
