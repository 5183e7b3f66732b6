/*
 * Presents calculation logs filtered by a level the user picks. The constructor builds the choice
 * list from the Summary and Detailed entries and starts on Summary. Changing SelectedLogLevel
 * updates the base class's FilterLogLevel. Once logs have been loaded, it also rebuilds Content so
 * the view is refiltered at once.
 */
using NormeRex.PlugIns;
using System.Collections.Generic;
using System.Linq;
using Xml = NormeRex.Data.Xml;

namespace LogsPanelInternal
{
  internal class CalculationLogsTab : CalculationLogsTabBase
  {
    private readonly IReadOnlyList<NamedValue<Xml.CalculationLogLevel>> levelsList;
    private NamedValue<Xml.CalculationLogLevel> selectedLogLevel;

    private readonly Dictionary<Xml.CalculationLogLevel, NamedValue<Xml.CalculationLogLevel>> logLevelsDict = 
      new Dictionary<Xml.CalculationLogLevel, NamedValue<Xml.CalculationLogLevel>>
    {
      { Xml.CalculationLogLevel.Summary, new NamedValue<Xml.CalculationLogLevel>("Summary", Xml.CalculationLogLevel.Summary) },
      { Xml.CalculationLogLevel.Detailed, new NamedValue<Xml.CalculationLogLevel>("Detailed", Xml.CalculationLogLevel.Detailed) },
    };

    public CalculationLogsTab(IDependencyContainer container) : base(container)
    {
      levelsList = LogLevelsDict.Select(value => value.Value).ToArray();
      // Summary is the default, and the selection is taken from the same dictionary as the list,
      // so it is the very instance that LogLevels holds.
      selectedLogLevel = LogLevelsDict[Xml.CalculationLogLevel.Summary];
      FilterLogLevel = selectedLogLevel.Value;
    }

    private Dictionary<Xml.CalculationLogLevel, NamedValue<Xml.CalculationLogLevel>> LogLevelsDict => logLevelsDict;

    public override string Header => LogHeaders.CalculationLogHeader;

    public bool IsSelectionAvailable => true;

    public IEnumerable<NamedValue<Xml.CalculationLogLevel>> LogLevels => levelsList;

    public NamedValue<Xml.CalculationLogLevel> SelectedLogLevel
    {
      get => selectedLogLevel;
      set
      {
        Set(ref selectedLogLevel, value);
        FilterLogLevel = value.Value;
        // Before LoadXmlLogs has run, XmlLogs is null and CreateContent would dereference it, so
        // the new level is only recorded here. The next load applies it.
        if (XmlLogs != null)
          Content = CreateContent();
      }
    }

    protected override string GetLogsText()
    {
      return CalculationLogsFormatter.Format(Content);
    }
  }
}
