/*
 * Builds one standard-curve-fit generator per curve container. The active container indices are
 * grouped by curve container, and the first active index of each group is paired with chart
 * settings made for that container. The generators are created once in the constructor. Report
 * contents are concatenated from all generators, and one analysis control is requested from each.
 */
namespace Charting {
  using System.Collections.Generic;
  using System.Linq;
  using NormeRex.Analysis.Core.Helpers;
  using NormeRex.Analysis.Core.TransformContentGeneration;
  using NormeRex.Data.Layout;
  using NormeRex.Data.Xml;
  using NormeRex.PlugIns;
  internal class StandardCurveFitReportGenerator2 : ChartReportGeneratorBase<StandardCurveFitSettings> {
    private readonly IReadOnlyList<StandardCurveFitReportGenerator> scfReportGenerators;
    public StandardCurveFitReportGenerator2(TransformReportGenerator<StandardCurveFitSettings> context) : base(context) {
      // ToArray runs the lazy iterator once, so each generator and its chart settings are built a
      // single time. Without it, every enumeration of the list would rebuild them.
      scfReportGenerators = CreateReportGenerators().ToArray();
    }
    private IReadOnlyList<StandardCurveFitReportGenerator> SCFReportGenerators => scfReportGenerators;
    protected override IEnumerable<IReportContent> GetReportContents() {
      IReadOnlyList<StandardCurveFitReportGenerator> generators = SCFReportGenerators;
      return generators.SelectMany(generator => generator.GetReportContent());
    }
    protected override IEnumerable<AnalysisControl> CreateAnalysisControls(string chartId) => SCFReportGenerators.Select(generator => generator.GetAnalysisControl(chartId));
    protected override void ApplyMacros(ChartAxisTypeSettings settings, int plateIndex) {
      // A plate index of -1 means no specific plate, so only the base empty-macro handling
      // applies.
      if (plateIndex == -1) {
        base.ApplyMacros(settings, plateIndex);
        return;
      }
      settings.ChartTitle = ReportElementMacrosHelper.ApplyMacros(settings.ChartTitle, plateIndex);
      settings.XAxisTitle = ReportElementMacrosHelper.ApplyMacros(settings.XAxisTitle, plateIndex);
      settings.YAxisTitle = ReportElementMacrosHelper.ApplyMacros(settings.YAxisTitle, plateIndex);
      // The plate suffix is added only when there are several containers and plex containers are
      // not used. For example, plateIndex 0 appends "\n [Plate 1]" to the Y title.
      if (Context.Containers.Count > 1) {
        if (!Context.Measurements.UsePlexContainers) {
          settings.YAxisTitle = StringConcatenator2.JoinNoteText(settings.YAxisTitle, $"\n [Plate {plateIndex + 1}]");
        }
      }
    }
    private IEnumerable<StandardCurveFitReportGenerator> CreateReportGenerators() {
      TransformReportGenerator<StandardCurveFitSettings> context = Context;
      IReadOnlyList<int> activeIndices = context.ActiveContainerIndices;
      // For example, active indices [0,1,2,3] mapping to curve containers [0,0,1,1] give {0→0,
      // 1→2}. First() takes the earliest index in the active list.
      Dictionary<int, int> firstIndexByContainer = activeIndices.GroupBy(GetContainerIndex).ToDictionary(group => group.Key, group => group.First());
      foreach (KeyValuePair<int, int> entry in firstIndexByContainer) {
        TransformReportGenerator<StandardCurveFitSettings> generatorContext = Context;
        int index = entry.Value;
        int containerIndex = entry.Key;
        // The curve container index is passed as the plate index, so macros and the plate suffix
        // number containers. The generator itself receives the first active index.
        ChartAxisTypeSettings chartSettings = CreateChartSettings(containerIndex);
        yield return new StandardCurveFitReportGenerator(generatorContext, index, chartSettings);
      }
    }
    private int GetContainerIndex(int index) => Context.LayoutDetails.GetCurveContainerIndex(index);
  }
}
