/*
 * Serves as the base for chart report generators. Generate asks the subclass for report contents
 * and analysis controls, drops null entries from both, and packages them with the context's
 * ZTransformIndex. CreateChartSettings builds axis settings from the context's chart settings.
 * Axis types fall back to the virtual defaults (logarithmic X, linear Y) when not specified. Blank
 * titles get default titles, and the output units are added to the X title. Last, it calls the
 * overridable ApplyMacros hook with the plate index.
 */
namespace Charting {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using NormeRex.Analysis.Core.Helpers;
  using NormeRex.Analysis.Core.TransformContentGeneration;
  using NormeRex.Data.Xml;
  using NormeRex.PlugIns;
  using TransformReportContent = NormeRex.Analysis.Core.TransformContentGeneration.TransformReportContent;
  internal abstract partial class ChartReportGeneratorBase<TSettings> : ITransformReportGenerator {
    private readonly TransformReportGenerator<TSettings> context;
    protected ChartReportGeneratorBase(TransformReportGenerator<TSettings> context) {
      // A null context is rejected here, so every later Context access can assume it is set.
      this.context = context ?? throw new ArgumentNullException(nameof(context));
    }
    protected TransformReportGenerator<TSettings> Context => context;
    protected virtual string DefaultXAxisTitle => "X";
    protected virtual string DefaultYAxisTitle => "Y";
    protected virtual ChartAxisType DefaultXAxisType => ChartAxisType.Logarithmic;
    protected virtual ChartAxisType DefaultYAxisType => ChartAxisType.Linear;
    public TransformReportContent Generate(string analysisChartId) => new TransformReportContent(Context.ZTransformIndex, GetReportContents().Where(content => content != null).ToArray(), CreateAnalysisControls(analysisChartId).Where(control => control != null).ToArray());
    protected abstract IEnumerable<IReportContent> GetReportContents();
    protected ChartAxisTypeSettings CreateChartSettings(int plateIndex) {
      IMatrixFacade outputMatrix = Context.TransformMatrixData.OutputMatrix;
      ChartAxisTypeSettings newSettings = new ChartAxisTypeSettings {
        XAxisType = Context.ChartSettings.XAxisTypeSpecified? Context.ChartSettings.XAxisType : DefaultXAxisType
        , YAxisType = Context.ChartSettings.YAxisTypeSpecified? Context.ChartSettings.YAxisType : DefaultYAxisType,
        XAxisTitle = Context.ChartSettings.XAxisTitle,
        YAxisTitle = Context.ChartSettings.YAxisTitle, Units = outputMatrix.GetUnits(-1), ChartTitle = Context.ChartSettings.ChartTitle
      };
      ChartAxisTypeSettings settings = newSettings;
      // Defaults are filled in before the units are appended, so a blank X title with units
      // "ng/mL" becomes "X (ng/mL)".
      if (string.IsNullOrEmpty(settings.XAxisTitle)) {
        settings.XAxisTitle = DefaultXAxisTitle;
      }
      if (string.IsNullOrEmpty(settings.YAxisTitle)) {
        settings.YAxisTitle = DefaultYAxisTitle;
      }
      // Only the X title gets units; for example, "Concentration" with units "ng/mL" becomes
      // "Concentration (ng/mL)". Empty or null units leave the title unchanged.
      if (!string.IsNullOrEmpty(settings.Units)) {
        settings.XAxisTitle = string.Concat(settings.XAxisTitle, " (", settings.Units, ")");
      }
      // Macros run last, on the final strings, so they also see the default titles and the
      // appended units text.
      ApplyMacros(settings, plateIndex);
      return settings;
    }
    /// <summary>
    /// The base version ignores plateIndex and passes all three titles through ApplyEmptyMacros;
    /// overrides can use the plate number instead.
    /// </summary>
    protected virtual void ApplyMacros(ChartAxisTypeSettings settings, int plateIndex) {
      settings.XAxisTitle = ReportElementMacrosHelper.ApplyEmptyMacros(settings.XAxisTitle);
      settings.YAxisTitle = ReportElementMacrosHelper.ApplyEmptyMacros(settings.YAxisTitle);
      settings.ChartTitle = ReportElementMacrosHelper.ApplyEmptyMacros(settings.ChartTitle);
    }
    protected abstract IEnumerable<AnalysisControl> CreateAnalysisControls(string chartId);
  }
}
