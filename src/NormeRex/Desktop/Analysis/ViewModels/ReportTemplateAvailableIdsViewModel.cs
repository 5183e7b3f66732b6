/*
 * Shows which report element ids a protocol's report template uses, grouped by whether the
 * analysis can produce them. On construction and on reload, processor data is built from the data
 * hub, and each report item generator creates empty items for every active container index; these
 * are converted to a report, and the possible ids are read from it. In parallel, the template docx
 * text is read with Aspose.Words, and every text found between braces is collected. Set operations
 * then split the ids into three groups. Clipboard commands copy one id or all selected ids, and
 * the SelectedItems setter refreshes the two derived flags.
 */
using NormeRex.Analysis.Context;
using NormeRex.Analysis.Core.Generators;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Analysis.Reports;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.TransformDataCaching;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.CurveFits.Data;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Aspose.Words;
using ITransformCurveFit = NormeRex.PlugIns.Fitting.ITransformCurveFit;

namespace NormeRex.Desktop.Analysis.ViewModels
{
  public class ReportTemplateAvailableIdsViewModel : ViewModelBase
  {
    public ReportTemplateAvailableIdsViewModel(IDependencyContainer container)
    {
      // Checked before anything else, because every service below is resolved through the
      // Container property, which reads _container.
      if (container == null) throw new ArgumentNullException(nameof(container));

      _container = container;
      CopySelectedItemCommand = new RelayCommand<string>(OnCopySelectedItemRequested);
      CopySelectedItemsCommand = new RelayCommand(OnCopySelectedItemsRequested);
      ReloadIdsCommand = new RelayCommand(OnReloadIdsRequested);

      _dataHub = Container.Resolve<AssayProtocolDataHub>();
      _notificationService = Container.Resolve<INotificationService>();
      _package = Container.Resolve<PackageContent>();
      _processorDataFactory = Container.Resolve<IProcessorDataFactory>();
      _analysisContextFactory = Container.Resolve<IAnalysisContextFactory>();
      _log = Container.Resolve<ILog>();
      _reportConverter = Container.Resolve<IReportConverter>();

      // The list is built here, so the template file and report generation run during
      // construction; failures only show a notification and log, they do not throw.
      UpdateReportIdsList();

      _log.Debug("Report Element IDs view model initialized.");
    }

    public IEnumerable<ReportTemplateAvailableIdViewModel> ReportIdsList { get => _reportIdsList; private set => _reportIdsList = value; }
    /// <summary>
    /// Write-only binding target. A null value keeps the previous selection. Every item is cast
    /// eagerly by ToList, so an item of another type throws InvalidCastException here.
    /// </summary>
    public System.Collections.IList SelectedItems { set { if (value == null) return; _selectedItems = value.Cast<ReportTemplateAvailableIdViewModel>().ToList(); RaisePropertyChanged(nameof(IsCopyAvailable)); RaisePropertyChanged(nameof(IsMultipleItemsSelected)); } }
    public bool IsCopyAvailable => _selectedItems?.Any() ?? false;
    public bool IsMultipleItemsSelected => IsCopyAvailable && _selectedItems?.Count() > 1;

    public RelayCommand<string> CopySelectedItemCommand { get; }
    public RelayCommand CopySelectedItemsCommand { get; }
    public RelayCommand ReloadIdsCommand { get; }

    public void UpdateReportIdsList()
    {
      ReportIdsList = ReadReportIdsList();
      RaisePropertyChanged(nameof(ReportIdsList));
    }

    private void OnCopySelectedItemRequested(string id) => Clipboard.SetText(id);
    private void OnCopySelectedItemsRequested()
    {
      // Returns when the selection is null or empty: for null, the negation of a null bool? stays
      // null and ?? turns it into true.
      if (! _selectedItems?.Any() ?? true) return;

      // Ids are joined one per line in the order the selection was set.
      Clipboard.SetText(string.Join(Environment.NewLine, _selectedItems.Select(selectedItem => selectedItem.ReportItemId)));
    }
    private void OnReloadIdsRequested() => UpdateReportIdsList();

    private IEnumerable<ReportTemplateAvailableIdViewModel> ReadReportIdsList()
    {
      var possibleIds = GetPossiblePlaceholdersIds();
      var templateIds = GetReportTemplateUsedElementIds();

      // Example: template ids {A,B,X} and possible ids {A,B,C} give template {A,B} in group
      // Referenced, referenced {C} in group NotUsed, and notFound {X} in group Unrecognized.
      var template = templateIds.Intersect(possibleIds).ToArray();
      var referenced = possibleIds.Except(template).ToArray();
      var notFound = templateIds.Except(template).ToArray();

      _log.Debug($"Report template ids retrieved, Used {template.Length}, Unused {referenced.Length}, Unrecognized {notFound.Length}.");

      // The arrays are fixed, but the returned sequence is lazy. Each enumeration of ReportIdsList
      // creates new item view model instances.
      return ToReportTemplateAvailableIdsViewModel(ReportTemplateAvailableIdViewModel.IdGroup.Referenced, template)
              .Union(ToReportTemplateAvailableIdsViewModel(ReportTemplateAvailableIdViewModel.IdGroup.NotUsed, referenced))
              .Union(ToReportTemplateAvailableIdsViewModel(ReportTemplateAvailableIdViewModel.IdGroup.Unrecognized, notFound));
    }

    private IEnumerable<ReportTemplateAvailableIdViewModel> ToReportTemplateAvailableIdsViewModel(ReportTemplateAvailableIdViewModel.IdGroup idGroup, IEnumerable<string> ids) => ids.Select(id => new ReportTemplateAvailableIdViewModel(idGroup, id));

    private string[] GetPossiblePlaceholdersIds()
    {
      _log.Debug("Generation of possible report IDs has started.");

      var processorData = _processorDataFactory.Create(_dataHub.Assay, _dataHub.GetRunDetails(), _dataHub.Layout.ActiveContainerCollection, _dataHub.Layout.ActiveFieldContainersCollection, false);
      var report = GetReport(processorData);

      var result = GetPlaceholderIds(processorData, report).ToArray();

      _log.Debug($"Generation of possible report IDs completed, total IDs {result.Length}.");

      return result;
    }

    private Report GetReport(IProcessorData processorData)
    {
      var analysisContext = _analysisContextFactory.Build(processorData, null);

      var generatorContext = new GeneratorContext(analysisContext, null);

      // Every member of this factory throws NotSupportedException, so a generator that asked it
      // for a curve fit while generating empty items would fail the whole list.
      var fitFactory = new NullTransformCurveFitFactory();
      var generatorFactory = new ReportGeneratorFactory(new AnalysisSessionData(), generatorContext, fitFactory, ReportConverter);
      var reportItemGenerators = generatorFactory.Create().ToArray();
      var docItems = GenerateEmptyWellViews(reportItemGenerators);

      var result = _reportConverter.Convert(docItems);

      return result;
    }

    private static IEnumerable<string> GetPlaceholderIds(IProcessorData processorData, Report report)
    {
      // Without plex containers, the ids come from the CSV text in WordTemplateRemoveReferences.
      // Otherwise they are the union of used and unused distinct placeholder ids.
      if (!processorData.Measurements.UsePlexContainers)
      {
        return CsvFormatter.ReadCsvToStrings(report.WordTemplateRemoveReferences);
      }

      var reportPlaceholdersData = new ReportPlaceholdersData(report);

      return reportPlaceholdersData.DistinctElementIds.Union(reportPlaceholdersData.UnusedDistinctElementIds);
    }

    private IEnumerable<ITableData> GenerateEmptyWellViews(ReportItemGeneratorBase[] reportItemGenerators)
    {
      // This is an iterator, so generation only runs when the converter enumerates it. There is
      // one pass per active container index, and an empty container collection yields no items.
      for (var swellSequenceNumberIndex = 0; swellSequenceNumberIndex < _dataHub.Layout.ActiveContainerCollection.Count; swellSequenceNumberIndex++)
      {
        // ToArray runs each generator fully for the current index before its items are yielded. A
        // null generator array yields nothing.
        var docItemsSubset = reportItemGenerators?.SelectMany(item => item.GenerateEmpty(swellSequenceNumberIndex).ToArray()) ?? Array.Empty<ITableData>();

        foreach (var docItem in docItemsSubset)
        {
          yield return docItem;
        }
      }
    }

    private string[] GetReportTemplateUsedElementIds()
    {
      var source = ReadTempalteDocVariablesContent();

      // The lookarounds match the text between braces without the braces: "{Foo} x {Bar}" gives
      // "Foo" and "Bar". Because only } is excluded, "{a{b}" gives "a{b". IgnoreCase has no effect
      // on this pattern.
      var regex = new Regex(@"(?<=\{)[^}]*(?=\})", RegexOptions.IgnoreCase);
      var matches = regex.Matches(source).Cast<Match>().Select(match => match.Value);

      // Distinct uses the default case-sensitive string comparison, so "Foo" and "foo" stay
      // separate ids.
      return matches.Distinct().ToArray();
    }

    private string ReadTempalteDocVariablesContent()
    {
      // A null Protocol gives a null path. File.Exists returns false for null, so that case takes
      // the error branch.
      string path = _package.Protocol?.ReportTemplateDocxPath;

      if (!File.Exists(path))
      {
        _notificationService.Show("Unable to read the report template content. The protocol does not use a report template.", "NormeRex Analysis", NotificationType.Error);
        _log.Error("Unable to read the report template content. The protocol does not use a report template.");
        // An empty string yields no template ids, so every possible id lands in the NotUsed group.
        return string.Empty;
      }

      // The temporary copy is what gets read, not the original path. It is created through the
      // data hub only when it is missing.
      if(!File.Exists(_package.ReportTemplateDocxTemporaryPath))
      {
        _dataHub.UpdateReportTemplateTemporaryFile(true, false);
      }

        FileStream stream = null;
      try
      {
        // FileShare.ReadWrite allows opening even while another handle has the file open for
        // writing.
        stream = new FileStream(_package.ReportTemplateDocxTemporaryPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        // The return value is computed before the finally block disposes the stream.
        return new Document(stream).GetText();
      }
      catch (Exception ex)
      {
        // Any failure in opening or parsing the document ends here, with the same empty-string
        // result as a missing template.
        _notificationService.Show("Unable to read the report template content. See logs for more information.", "NormeRex Analysis", NotificationType.Error);
        _log.Error("Unable to read the report template content.", ex);
        return string.Empty;
      }
      finally
      {
        stream?.Dispose();
      }
    }

    /// <summary>
    /// Private accessors over the readonly fields. Only Container and ReportConverter are read in
    /// the shown code.
    /// </summary>
    private IDependencyContainer Container => _container;
    private AssayProtocolDataHub DataHub => _dataHub;
    private PackageContent Package => _package;
    private INotificationService NotificationService => _notificationService;
    private IProcessorDataFactory ProcessorDataFactory => _processorDataFactory;
    private IAnalysisContextFactory AnalysisContextFactory => _analysisContextFactory;
    private ILog Log => _log;
    private IReportConverter ReportConverter => _reportConverter;

    private readonly IDependencyContainer _container;
    private readonly AssayProtocolDataHub _dataHub;
    private readonly PackageContent _package;
    private readonly INotificationService _notificationService;
    private readonly IProcessorDataFactory _processorDataFactory;
    private readonly IAnalysisContextFactory _analysisContextFactory;
    private readonly ILog _log;
    private readonly IReportConverter _reportConverter;
    private IEnumerable<ReportTemplateAvailableIdViewModel> _reportIdsList;
    /// <summary>
    /// Holds the last non-null selection and stays null until the view first sets SelectedItems.
    /// Both flags read it.
    /// </summary>
    private IEnumerable<ReportTemplateAvailableIdViewModel> _selectedItems;

    /// <summary>
    /// Passed to the report generator factory only to satisfy its constructor; each method throws
    /// NotSupportedException.
    /// </summary>
    private class NullTransformCurveFitFactory : ITransformCurveFitFactory {
        public NullTransformCurveFitFactory() { }

        public ITransformCurveFit Create(TransformCurveFitParameters parameters, ICalculationLoggerBase logger) {
            throw new NotSupportedException();
        }

        public ITransformCurveFit Create(CurveFitData curveFitData, string fitMethod, NormeRex.CurveFits.Weights weightMethod = null, string equationInverse = null) {
            throw new NotSupportedException();
        }

        public void ApplyConstraints(ITransformCurveFit fit, int zContainerIndex, int zTransformIndex, ClassName className, IReadOnlyList<Constraint> constraints, ICalculationLoggerBase logger) {
            throw new NotSupportedException();
        }
    }
  }
}
