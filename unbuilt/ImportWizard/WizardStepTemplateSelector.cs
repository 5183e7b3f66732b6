/*
 * Picks the WPF data template for each wizard step view model by its runtime type, so one content
 * host can show whichever step is current. Each template is a settable property assigned from
 * outside, and SelectTemplate maps step classes onto those properties through a single chain of
 * type tests. Anything that matches none of the tests gets the stub template.
 */
namespace ImportWizard
{
    using System.Windows;
    using System.Windows.Controls;

    using NormeRex.Desktop.ProtocolWizard.ViewModels.WorkSteps;

    /// <summary>
    /// A property that is never assigned stays null, and SelectTemplate hands that null straight
    /// back to WPF for the matching step type.
    /// </summary>
    internal class WizardStepTemplateSelector : DataTemplateSelector
    {
        //=======================================================================================
        public DataTemplate DataOriginStepTemplate { get; set; }

        /// <summary>
        /// Chosen for DataTypeSelectionStep items.
        /// </summary>
        public DataTemplate DataTypeStepTemplate { get; set; }

        /// <summary>
        /// Chosen for DataFilesSelectionStep items.
        /// </summary>
        public DataTemplate DataFilesStepTemplate { get; set; }

        public DataTemplate DataTypeConfigurationStepTemplate { get; set; }

        public DataTemplate MeasurementsPreviewStepTemplate { get; set; }

        /// <summary>
        /// Chosen for AutomatedWorkerStep items, even though the property and class names differ.
        /// </summary>
        public DataTemplate FolderPollIntegrationStepTemplate { get; set; }

        /// <summary>
        /// Chosen for ExtendedExcelImportWorkStep items.
        /// </summary>
        public DataTemplate ExcelImportStepTemplate { get; set; }

        /// <summary>
        /// Chosen for ExcelParserWorkStep items.
        /// </summary>
        public DataTemplate ExcelMetaImportStepTemplate { get; set; }

        public DataTemplate LayoutDimensionsStepTemplate { get; set; }

        /// <summary>
        /// Chosen for SampleTypesPreviewStep items.
        /// </summary>
        public DataTemplate SampleTypesStepTemplate { get; set; }

        public DataTemplate LayoutSelectionStepTemplate { get; set; }

        public DataTemplate RackLayoutSelectionStepTemplate { get; set; }

        public DataTemplate ProgressStepTemplate { get; set; }

        /// <summary>
        /// Chosen for AutomatedWorkerErrorStep items.
        /// </summary>
        public DataTemplate FolderPollIntegrationErrorStepTemplate { get; set; }

        public DataTemplate ProtocolNameStepTemplate { get; set; }

        public DataTemplate FailureStepTemplate { get; set; }
        
        public DataTemplate WarningStepTemplate { get; set; }

        public DataTemplate ExampleMeasurementsStepTemplate { get; set; }

        public DataTemplate DataEntryStepTemplate { get; set; }

        public DataTemplate DataReviewStepTemplate { get; set; }

        public DataTemplate FinishStepTemplate { get; set; }

        /// <summary>
        /// Fallback for a null item, since every is test fails on null, and for any step type the
        /// chain does not test.
        /// </summary>
        public DataTemplate StubStepTemplate { get; set; }
        
        public DataTemplate TextParseStepTemplate { get; set; }
        
        public DataTemplate ImportScriptSelectionStepTemplate { get; set; }

        public DataTemplate Wizard2XmlMethodSelectionStepTemplate { get; set; }

        //=======================================================================================
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The tests run top to bottom and the first match wins. If one tested step class
            // derives from another, whichever appears earlier decides the template. For example, a
            // subclass of DataOriginStep would get DataOriginStepTemplate even if it had its own
            // entry further down. A new step type needs both a property and a test placed ahead of
            // any base class in this chain, or it is shown with StubStepTemplate. The container
            // argument plays no part in the choice.
            return item is DataOriginStep
                ? this.DataOriginStepTemplate
                : item is DataFilesSelectionStep
                    ? this.DataFilesStepTemplate
                    : item is DataTypeSelectionStep
                        ? this.DataTypeStepTemplate
                        : item is DataTypeConfigurationStep
                            ? this.DataTypeConfigurationStepTemplate
                            : item is MeasurementsPreviewStep
                                ? this.MeasurementsPreviewStepTemplate
                                : item is FinishStep
                                    ? this.FinishStepTemplate
                                    : item is ProgressStep
                                        ? this.ProgressStepTemplate
                                        : item is ExtendedExcelImportWorkStep
                                            ? this.ExcelImportStepTemplate
                                            : item is LayoutDimensionsWorkStep
                                                ? this.LayoutDimensionsStepTemplate
                                                : item is ProtocolNameStep
                                                    ? this.ProtocolNameStepTemplate
                                                    : item is FailureStep
                                                        ? this.FailureStepTemplate
                                                        : item is WarningStep
                                                            ? this.WarningStepTemplate
                                                            : item is LayoutSelectionStep
                                                                ? this.LayoutSelectionStepTemplate
                                                                : item is DataReviewStep
                                                                    ? this.DataReviewStepTemplate
                                                                    : item is AutomatedWorkerStep
                                                                        ? this.FolderPollIntegrationStepTemplate
                                                                        : item is ExcelParserWorkStep
                                                                            ? this.ExcelMetaImportStepTemplate
                                                                            : item is SampleTypesPreviewStep
                                                                                ? this.SampleTypesStepTemplate
                                                                                : item is AutomatedWorkerErrorStep
                                                                                    ? this.FolderPollIntegrationErrorStepTemplate
                                                                                    : item is ExampleMeasurementsStep
                                                                                        ? this.ExampleMeasurementsStepTemplate
                                                                                        : item is DataEntryStep
                                                                                            ? this.DataEntryStepTemplate
                                                                                            : item is TextParseWorkStep
                                                                                                ? this.TextParseStepTemplate
                                                                                                : item is ImportScriptSelectionStep
                                                                                                    ? this.ImportScriptSelectionStepTemplate
                                                                                                    : this.StubStepTemplate;
        }
    }
}
