/*
 * Picks the DataTemplate that renders each wizard step by matching the step view model's runtime
 * type against a fixed list of import, export, folder-poll and library step types. The templates
 * are assigned through the settable properties, and SelectTemplate returns the property paired
 * with the matched type. An unset property yields null for its step, and a null or unlisted item
 * falls through to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.QualityControl.ViewModels;

namespace ImportWizard
{
internal class ImportStepTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Each property holds the template for one step view model type; leaving a property unassigned
    /// makes its step resolve to null.
    /// </summary>
    public DataTemplate ImportTargetStepTemplate { get; set; }
    public DataTemplate ImportFileStepTemplate { get; set; }
    public DataTemplate ImportCellsStepTemplate { get; set; }
    public DataTemplate ImportCSVImportManagementStepTemplate { get; set; }
    public DataTemplate ImportSingleRangeStepTemplate { get; set; }
    public DataTemplate ImportColumnSelectorStepTemplate { get; set; }
    public DataTemplate ImportMetaDataStepTemplate { get; set; }
    public DataTemplate ImportScriptSelectionStepTemplate { get; set; }
    public DataTemplate IncompatibleMeasurementsStepTemplate { get; set; }
    public DataTemplate ProgressStepTemplate { get; set; }
    public DataTemplate FailureStepTemplate { get; set; }
    public DataTemplate WarningStepTemplate { get; set; }
    public DataTemplate ImportSuccessStepTemplate { get; set; }
    public DataTemplate FutureImportsFPollStepTemplate { get; set; }
    public DataTemplate FutureImportsFPollSummaryStepTemplate { get; set; }
    public DataTemplate FutureImportsProtocolStepTemplate { get; set; }
    public DataTemplate FolderPollIntegrationErrorStepTemplate { get; set; }
    public DataTemplate ImportParseCellsStepTemplate { get; set; }
    public DataTemplate SaveToLibraryStepTemplate { get; set; }
    public DataTemplate LibraryCurveDetailsStepTemplate { get; set; }

    /// <summary>
    /// Export-side templates, paired with the Export step view models in the lower half of the
    /// switch.
    /// </summary>
    public DataTemplate ExportFormatStepTemplate { get; set; }
    public DataTemplate ExportCustomOptionsStepTemplate { get; set; }
    public DataTemplate ExportDestinationStepTemplate { get; set; }
    public DataTemplate ExportExtensionStepTemplate { get; set; }
    public DataTemplate ExportPluginSelectionStepTemplate { get; set; }
    public DataTemplate ExportXsltSelectionStepTemplate { get; set; }
    public DataTemplate ExportCompleteStepTemplate { get; set; }
    public DataTemplate ExportSelectActionOrConfigurationStepTemplate { get; set; }

    /// <summary>
    /// WPF calls this for each step item it displays; container is only passed on to the base
    /// implementation.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // Type patterns are tested top to bottom and the first match wins, so if one listed view
        // model derives from another, the derived case must stay above its base; C# rejects a case
        // already covered by an earlier one. For example, an ExportFormatStepViewModel instance
        // passes every import case and returns ExportFormatStepTemplate.
        switch (item)
        {
            case ImportTargetStepViewModel _: return ImportTargetStepTemplate;
            case ImportFileStepViewModel _: return ImportFileStepTemplate;
            case ImportCellsStepViewModel _: return ImportCellsStepTemplate;
            case ImportCSVImportManagementStepViewModel _: return ImportCSVImportManagementStepTemplate;
            case ImportSingleRangeStepViewModel _: return ImportSingleRangeStepTemplate;
            case ImportColumnSelectorStepViewModel _: return ImportColumnSelectorStepTemplate;
            case ImportMetaDataStepViewModel _: return ImportMetaDataStepTemplate;
            case ImportScriptSelectionStepViewModel _: return ImportScriptSelectionStepTemplate;
            case IncompatibleMeasurementsStepViewModel _: return IncompatibleMeasurementsStepTemplate;
            case ProgressStepViewModel _: return ProgressStepTemplate;
            case FailureStepViewModel _: return FailureStepTemplate;
            case WarningStepViewModel _: return WarningStepTemplate;
            case ImportSuccessStepViewModel _: return ImportSuccessStepTemplate;
            case FutureImportsFPollStepViewModel _: return FutureImportsFPollStepTemplate;
            case FutureImportsFPollSummaryStepViewModel _: return FutureImportsFPollSummaryStepTemplate;
            case FutureImportsProtocolStepViewModel _: return FutureImportsProtocolStepTemplate;
            case ImportParseCellsStepViewModel _: return ImportParseCellsStepTemplate;
            case ExportFormatStepViewModel _: return ExportFormatStepTemplate;
            case ExportSelectActionOrConfigurationStepViewModel _: return ExportSelectActionOrConfigurationStepTemplate;
            case ExportCustomOptionsStepViewModel _: return ExportCustomOptionsStepTemplate;
            case ExportDestinationStepViewModel _: return ExportDestinationStepTemplate;
            case ExportExtensionStepViewModel _: return ExportExtensionStepTemplate;
            case ExportPluginSelectionStepViewModel _: return ExportPluginSelectionStepTemplate;
            case ExportXsltSelectionStepViewModel _: return ExportXsltSelectionStepTemplate;
            case ExportCompleteStepViewModel _: return ExportCompleteStepTemplate;
            case FolderPollIntegrationErrorStepViewModel _: return FolderPollIntegrationErrorStepTemplate;
            case SaveToLibraryStepViewModel _: return SaveToLibraryStepTemplate;
            case LibraryCurveDetailsStepViewModel _: return LibraryCurveDetailsStepTemplate;
        }

        // Reached for a null item or any unlisted type; the base DataTemplateSelector returns null
        // here.
        return base.SelectTemplate(item, container); 
    } 
}
}
