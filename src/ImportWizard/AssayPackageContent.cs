/*
 * Stores the results of a data import and gathers report inputs for an assay package.
 * RawDataImportSaver formats the imported data against the hub's measurements and writes it to the
 * target's run-details transform parameter data. ListDataImportSaver first resizes the list to the
 * row count of the table currently stored for that target, then writes it. ReportContext resolves
 * the package and quality-control gateway from the container once, at construction. It caches the
 * latest results version, the deserialized report, the results path, the assay model and the
 * macro-applied quality settings.
 */
using System;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.QualityControl;
using NormeRex.PlugIns;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Packages;

namespace ImportWizard
{
  class RawDataImportSaver : ImportResultStorageBase<LayoutImportTarget>
  {
    public RawDataImportSaver(
      AssayProtocolDataHub dataHub, PackageContent package, LayoutImportTarget target)
      : base(dataHub, package, target)
    { }

    public override void Save(IImportResult importResult, MetaDataData[] certificationMetaData = null)
    {
      if (importResult == null)
        throw new ArgumentNullException("importResult");

      var rawData = importResult.RawData;
      // Only the first line of the raw data is logged, or all of it when there is no newline; for
      // "a,b\nc" the log shows "a,b".
      var newLineIndex = rawData.IndexOf("\n", StringComparison.Ordinal);
      Logger.Debug("Applying imported data for " + Target.ImportTargetName + " section, data: "
                   + (newLineIndex < 0 ? rawData : rawData.Substring(0, newLineIndex)) + ".", null);

      var dataReplacement = importResult.ImportedData.Format(DataHub.Measurements);
      DataHub.WriteRunDetailsTransformParameterData(Target.Details, dataReplacement);
    }
  }


  class ListDataImportSaver : ImportResultStorageBase<TransformParameterSection>
  {
    public ListDataImportSaver(
      AssayProtocolDataHub dataHub, PackageContent package, TransformParameterSection target)
      : base(dataHub, package, target)
    { }

    public override void Save(IImportResult importResult, MetaDataData[] certificationMetaData = null)
    {
      if (importResult == null)
        throw new ArgumentNullException("importResult");

      // A result without list data is rejected here, so a raw-only result cannot reach the resize
      // step.
      if (importResult.ListData == null)
        throw new ArgumentException("ListData was expected.");

      var currentStateTable = DataHub.GetTransformParameterDataById(Target.Details.Id);

      // The stored table's current row count drives the resize, so the table must already exist
      // for this target's id.
      var correctedImportData = Target.Details.ExecuteSmartDataResize(importResult.ListData, currentStateTable.NumRows);

      // The log shows the list as it was imported, before resizing.
      var stringifiedList = string.Join(", ", importResult.ListData);

      Logger.Debug(
        "Applying imported data for " + Target.ImportTargetName + " section, data: " + stringifiedList + ".", null);
      
      DataHub.WriteRunDetailsTransformParameterData(Target.Details, correctedImportData, false);
    }
  }


  class ReportContext
  {
    private readonly IDependencyContainer container;
    private readonly IAssayPackageResultsVersion results;
    private readonly Report report;
    private readonly QualityControl qualitySettings;
    private readonly string resultsFilePath;
    private readonly assay assay;

    public ReportContext(IDependencyContainer container)
    {
      if (container == null)
        throw new ArgumentNullException("container");

      this.container = container;
      var package = Container.Resolve<PackageContent>();
      var qualityControlGateway = Container.Resolve<IQCGateway>();

      results = package.Results?.Latest;
      // Must follow the assignment of results, because ReportFilePath reads Version, which returns
      // that field; with no results the path is null.
      report = ModelSerializer.DeserializeFile<Report>(ReportFilePath);
      resultsFilePath = package.GetResultsFilePath(true);

      assay = ModelSerializer.DeserializeString<assay>(package.Protocol.AssayXml.OuterXml);

      // Macros are applied to the queried settings before they are stored, so Settings already
      // holds the replaced values.
      var queryQualitySettings = qualityControlGateway.Get();
      qualityControlMacroReplacer.ApplyMacros(queryQualitySettings);
      qualitySettings = queryQualitySettings;
    }
    
    private IDependencyContainer Container => container;

    /// <summary>
    /// Resolved from the container again on each access rather than cached.
    /// </summary>
    private QualityControlMacrosReplacer qualityControlMacroReplacer => Container.Resolve<QualityControlMacrosReplacer>();

    public IAssayPackageResultsVersion Version => results;

    public string ReportFilePath => Version?.ReportFilePath;

    public Report Report => report;

    public QualityControl Settings => qualitySettings;

    public string ResultsFilePath => resultsFilePath;

    public assay Assay => assay;

    public bool IsMta => Assay.GetIsMTA();
  }
}
