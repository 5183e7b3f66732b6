/*
 * Base for report generators that turn one transform content item into table data and log each
 * step. The constructor takes the context, logger and content item, and rejects any that is null.
 * Generate keeps the logger returned by its first Write in Log, then streams the subclass's
 * GenerateTableData results and logs each element's Id. Chart title and size come from the item's
 * settings, looked up by property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformReportItemGeneration;
using Support;

namespace Charting
{
  internal abstract class TransformContentGeneratorBase: ITransformContentGenerator
  {
    private const string ChartTitleSetting = "ChartTitle";
    private const string PageSettingSize = "PageSettingSize";

    private readonly ICalculationLoggerBase logger;
    private ICalculationLoggerBase Logger => logger;

    private readonly IGeneratorContext generatorContext;
    protected IGeneratorContext Context => generatorContext;

    private readonly int zContainerNum;
    protected int ZContainerNum => zContainerNum;

    protected ICalculationLoggerBase Log { get; private set; }

    public TransformContentReportContent ReportTransformContent { get; }

    protected TransformContentGeneratorBase(IGeneratorContext generatorContext, ICalculationLoggerBase logger, TransformContentReportContent contentItem, int zcontainernum)
    {
      this.generatorContext = generatorContext ?? throw new ArgumentNullException(nameof(generatorContext));
      this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
      this.ReportTransformContent = contentItem ?? throw new ArgumentNullException(nameof(contentItem));
      this.zContainerNum = zcontainernum;
    }

    /// <summary>
    /// returns true if the report element must be included
    /// logs a message if the report element should not be included
    /// </summary>
    public bool ValidateInclusion()
    {
      if (ReportTransformContent.Include)
      {
        return true;
      }

      Logger.Write("Report element is excluded from the report");
      return false;
    }

    /// <summary>
    /// The entry method for the report element generation.
    /// Invokes respective ReportItemBuilder that builds
    /// report data table(s)
    /// </summary>
    public IEnumerable<ITableData> Generate(string transformContentId)
    {
      // Generate is an iterator, so this write and the assignment to Log run only when enumeration
      // starts. Log stays null until then, and GenerateTableData in a subclass sees the value set
      // here.
      Log = Logger.Write($"Transform content '{ReportTransformContent.ItemId}' generation");
      foreach (var item in this.GenerateTableData(transformContentId))
      {
        var tableItem = item;
        Log.Write($"Report element '{tableItem.Id}' generated");
        yield return tableItem;
      }
    }

    protected abstract IEnumerable<ITableData> GenerateTableData(string transformContentId);

    protected bool TryGetChartTitle(out string chartTitle)
    {
      return TryGetSetting(ChartTitleSetting, out chartTitle);
    }

    protected bool TryGetChartSize(out ReportChartSize reportPageSize)
    {
      // The default stays in place when the setting is missing. Matching the enum name ignores
      // case.
      reportPageSize = default(ReportChartSize);

      string size;
      return TryGetSetting(PageSettingSize, out size)
        && Enum.TryParse(size, true, out reportPageSize);
    }

    private bool TryGetSetting(string settingPropertyId, out string resultValue)
    {
      resultValue = null;

      // An excluded item yields no settings, so title and size lookups fail even when values are
      // present.
      if (ReportTransformContent == null || !ReportTransformContent.Include || ReportTransformContent.Setting == null)
      {
        return false;
      }

      // The first setting whose Property matches by StringEquality.TextEquals is used, and later
      // duplicates are ignored. A match with a null Value counts as not found.
      var setting = ReportTransformContent.Setting.FirstOrDefault(s => StringEquality.TextEquals(s.Property, settingPropertyId));
      resultValue = setting?.Value;
      return resultValue != null;
    }
  }
}
