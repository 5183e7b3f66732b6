/*
 * View model for a chart appearance editor. It holds a report chart and a set of customization
 * parameters. On each update it copies the chart, resets the copy's customization, reapplies the
 * current parameters to the chart and both axes, serializes the result into a one-item report, and
 * hands that XML to a UI manager that redraws the workbook view and returns a size. The UI manager
 * is created when WorkbookView is first set, unless one is injected, so updates need that view
 * assigned first; otherwise the failure is caught, logged and raised through ErrorOccurred.
 * UpdateCustomizationFromReport seeds both the current and original parameter sets, and HasChanges
 * compares them to decide whether the window title carries an asterisk.
 */
namespace NormeRex.Desktop.ExcelChartEditor.ViewModel
{
    // System namespaces
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    // SpreadsheetGear namespaces
    using SpreadsheetGear;
    using SpreadsheetGear.Windows.Controls;

    // NormeRex namespaces
    using NormeRex.Common;
    using NormeRex.Common.Desktop;
    using NormeRex.Data;
    using NormeRex.Data.Helpers;
    using NormeRex.Data.ReportConverter;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.ReportXmlConversion;
    using NormeRex.Desktop.ExcelChartEditor.Helpers;

    using App.ExcelChartEditor.Support;

    public class MainViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Builds the parameter controls and is rebound to every converted chart copy; BeginUpdate
        /// and EndUpdate bracket bulk parameter copies.
        /// </summary>
        private readonly ICustomizationParametersManager customizationParametersManager;
        private ChartCustomizationViewModel currentCustomizationParameters;
        /// <summary>
        /// Baseline for HasChanges, null until UpdateCustomizationFromReport has run.
        /// </summary>
        private ChartCustomizationViewModel originalCustomizationParameters;
        private ICAEMainViewModelUIManager mainViewModelUIManager;
        /// <summary>
        /// Reentrancy guard: while the UI manager redraws, any nested UpdateChart call returns at
        /// once.
        /// </summary>
        private bool isValidationInProgress;
        private WorkbookView workbookView;
        private bool shouldRaiseCustomizationTextChanged = true;

        private readonly IDependencyContainer container;

        private readonly IXmlReportConverter reportConverter;

        /// <summary>
        /// The chart type, log flags and log bases below are cached from the most recently
        /// converted chart copy.
        /// </summary>
        private CustomizableChartType chartType;
        private bool xAxisLog;
        private bool yAxisLog;
        private double xAxisLogBaseValue;
        private double yAxisLogBaseValue;

        private ReportChart reportChart;

        #endregion

        #region Constructors

        public MainViewModel(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
            // The converter is resolved once here and reused for the lifetime of the view model.
            this.reportConverter = this.Container.Resolve<IXmlReportConverter>();

            this.UpdateCommand = new RelayCommand(this.UpdateChart);
            // This default manager is replaced when the internal constructor is used.
            this.customizationParametersManager = new CustomizationParametersManager(this);

            // Starts with an empty customization; UpdateCustomizationFromReport later overwrites
            // its values.
            this.currentCustomizationParameters = new ChartCustomizationViewModel(new ChartCustomization(), this);
        }

        /// <summary>
        /// Runs the public constructor first, so the manager built there is discarded and the
        /// injected one is used instead.
        /// </summary>
        internal MainViewModel(IDependencyContainer container, ICAEMainViewModelUIManager mainViewModelUIManager, ICustomizationParametersManager customizationParametersManager)
            : this(container)
        {
            if (mainViewModelUIManager == null)
            {
                throw new ArgumentNullException("mainViewModelUIManager");
            }

            this.mainViewModelUIManager = mainViewModelUIManager;
            this.customizationParametersManager = customizationParametersManager ?? throw new ArgumentNullException("customizationParametersManager");
        }
        #endregion

        #region Properties

        internal IDependencyContainer Container
        {
            get
            {
                return this.container;
            }
        }

        private IXmlReportConverter ReportConverter
        {
            get
            {
                return this.reportConverter;
            }
        }

        internal bool HasChanges
        {
            get
            {
                // Missing current parameters are treated as unsaved changes.
                if (this.currentCustomizationParameters == null)
                {
                    return true;
                }

                return !this.currentCustomizationParameters.Equals(this.originalCustomizationParameters);
            }
        }

        internal bool ShouldRaiseCustomizationTextChanged
        {
            get { return this.shouldRaiseCustomizationTextChanged; }
            set { this.shouldRaiseCustomizationTextChanged = value; }
        }

        internal CustomizableChartType ChartType
        {
            get { return this.chartType; }
            private set { this.chartType = value; }
        }

        internal bool XAxisLog
        {
            get { return this.xAxisLog; }
            private set { this.xAxisLog = value; }
        }

        internal bool YAxisLog
        {
            get { return this.yAxisLog; }
            private set { this.yAxisLog = value; }
        }

        internal double XAxisLogBaseValue
        {
            get { return this.xAxisLogBaseValue; }
            private set { this.xAxisLogBaseValue = value; }
        }

        internal double YAxisLogBaseValue
        {
            get { return this.yAxisLogBaseValue; }
            private set { this.yAxisLogBaseValue = value; }
        }

        internal SpreadsheetGear.IRange OriginalWorksheetRange
        {
            get { return this.mainViewModelUIManager.OriginalWorksheetRange; }
            set { this.mainViewModelUIManager.OriginalWorksheetRange = value; }
        }

        internal SpreadsheetGear.IRange OriginalChartRange
        {
            get { return this.mainViewModelUIManager.OriginalChartRange; }
            set { this.mainViewModelUIManager.OriginalChartRange = value; }
        }

        internal string FormattedErrorMessage
        {
            get
            {
                // Doubles each newline and wraps the text in blank lines, so each error reads as
                // its own paragraph; for example "A\nB" becomes two newlines, A, two newlines, B,
                // two newlines. A null Error leaves only the four surrounding newlines.
                return Environment.NewLine + Environment.NewLine
                    + this.currentCustomizationParameters.Error?.Replace("\n", Environment.NewLine + Environment.NewLine)
                    + Environment.NewLine + Environment.NewLine;
            }
        }

        #endregion

        #region Events

        internal event EventHandler<Size> ResizeRequested;

        internal WorkbookView WorkbookView
        {
            get
            {
                return this.workbookView;
            }
            set
            {
                // Only the first assignment creates the UI manager; later views are stored but the
                // manager stays tied to the first view, or to the injected one.
                this.workbookView = value;
                if (this.mainViewModelUIManager == null)
                {
                    this.mainViewModelUIManager = new CAEMainViewModelUIManager(value, this.ReportConverter);
                }
            }
        }


        public string WindowTitle
        {
            // The asterisk marks unsaved changes; the title is refreshed after every successful
            // UpdateChart.
            get { return this.HasChanges ? "Chart Appearance Editor *" : "Chart Appearance Editor"; }
        }

        public ReportChart ReportChart
        {
            get
            {
                return this.reportChart;
            }
            set
            {
                this.reportChart = value;
                // Notifies XmlText rather than ReportChart, so bindings to the serialized form
                // refresh.
                this.RaisePropertyChanged("XmlText");
            }
        }

        public ChartCustomizationViewModel CustomizationParameters
        {
            get
            {
                return this.currentCustomizationParameters;
            }
            set
            {
                this.currentCustomizationParameters = value;
                this.RaisePropertyChanged("CustomizationParameters");
            }
        }
        #endregion

        #region Events

        internal event EventHandler<string> ErrorOccurred;

        #endregion

        #region Commands

        public ICommand UpdateCommand { get; private set; }

        #endregion

        #region Public Methods

        public void GenerateParametersControls(Grid customizationGrid)
        {
            this.customizationParametersManager.GenerateControls(customizationGrid);
        }

        /// <summary>
        /// Validation errors block saving. On success ReportChart is replaced by the customized
        /// copy, which raises XmlText; any failure is logged and reported, and false is returned.
        /// </summary>
        internal bool TrySaveChanges()
        {
            if (this.CustomizationParameters.HasErrors)
            {
                this.RaiseErrorOccurred("Parameters are invalid:" + this.FormattedErrorMessage + "Please fix errors and try again or select Cancel to disregard all changes.");
                return false;
            }

            try
            {
                var updatedReport = this.ApplyCustomizationAndConvertReportChart(overrideExistingCustomization: true);
                this.ReportChart = updatedReport;
            }
            catch (Exception eventException)
            {
                Logger.Error(eventException.Message, eventException);
                this.RaiseErrorOccurred("Unable to save chart changes. Change customization parameters and try again or select Cancel to disregard all changes.");
                return false;
            }

            return true;
        }

        internal void UpdateChart()
        {
            this.UpdateChart(false);
        }

        /// <summary>
        /// Converts a customized copy of the chart, serializes it, and lets the UI manager redraw
        /// and measure it; the resulting size is then raised as a resize request.
        /// </summary>
        internal void UpdateChart(bool hasCustomizationErrors)
        {
            if (this.isValidationInProgress)
            {
                return;
            }

            try
            {
                var updatedReport = this.ApplyCustomizationAndConvertReportChart(overrideExistingCustomization: true);

                var xml = ModelSerializer.SerializeToString(new Report { Items = new BaseReportElement[] { updatedReport } });
                // The flag is set only after conversion succeeds, so the guard covers just the UI
                // step.
                this.isValidationInProgress = true;

                // Subscribed only for the duration of this call, so the manager can ask for the
                // current size and validation messages while it renders.
                mainViewModelUIManager.ValidationSizeRequested += this.GetValidatedSize;
                var size = mainViewModelUIManager.UpdateChartContentAndGetSize(xml, hasCustomizationErrors);
                mainViewModelUIManager.ValidationSizeRequested -= this.GetValidatedSize;

                this.RaiseResizeRequested(size);
                this.RaisePropertyChanged("WindowTitle");
            }
            catch (Exception exception)
            {
                Logger.Error(exception.Message, exception);
                this.RaiseErrorOccurred("Unable to update chart content. Change customization parameters and try again");
            }
            finally
            {
                // Cleared in finally, so a failed update does not block later updates.
                this.isValidationInProgress = false;
            }
        }

        /// <summary>
        /// Answers the UI manager's size request with the current width and height and their
        /// validation messages.
        /// </summary>
        private void GetValidatedSize(object sender, CustomizationSizeValidationEventArgs e)
        {
            e.ChartWidth = this.currentCustomizationParameters.ChartWidth;
            e.ChartHeight = this.currentCustomizationParameters.ChartHeight;
            e.HeightValidationMessage = this.currentCustomizationParameters.ValidateHeight();
            e.WidthValidationMessage = this.currentCustomizationParameters.ValidateWidth();
        }

        /// <summary>
        /// Works on a copy, so ReportChart itself is never modified here. Axis 0 is treated as
        /// horizontal and axis 1 as vertical, so the chart needs at least two axes.
        /// </summary>
        private ReportChart ApplyCustomizationAndConvertReportChart(bool overrideExistingCustomization)
        {
            var updatedReport = this.ReportChart.CreateCopy();

            if (overrideExistingCustomization)
            {
                // Resetting first keeps settings from an earlier customization from carrying over
                // into the new one.
                ConvertersHelper.ResetCustomization(updatedReport);

                ConvertersHelper.ApplyCustomizationToChart(updatedReport, this.CustomizationParameters.ChartCustomization);
                ConvertersHelper.ApplyCustomizationToAxis(updatedReport.Axis[0], this.CustomizationParameters.ChartCustomization, updatedReport.CustomizableChartType, false);
                ConvertersHelper.ApplyCustomizationToAxis(
                    updatedReport.Axis[1],
                    this.CustomizationParameters.ChartCustomization,
                    updatedReport.CustomizableChartType,
                    isVertical: true);
            }

            // Caches chart type and log settings from the copy after any customization has been
            // applied.
            this.ChartType = updatedReport.CustomizableChartType;

            this.XAxisLog = updatedReport.Axis[0].Type == ReportChartAxisType.Logarithmic;

            this.YAxisLog = updatedReport.Axis[1].Type == ReportChartAxisType.Logarithmic;

            // Bases below 2 fall back to 10; for example, 0 or 1.5 become 10, while 2 stays 2.
            this.XAxisLogBaseValue = updatedReport.Axis[0].AxisLogBase < 2 ? 10 : updatedReport.Axis[0].AxisLogBase;

            this.YAxisLogBaseValue = updatedReport.Axis[1].AxisLogBase < 2 ? 10 : updatedReport.Axis[1].AxisLogBase;

            SpreadSheetGearHelper.PrepareChartForSpreadSheetGearControl(updatedReport);

            // Rebinding the manager on every conversion keeps its controls in line with the latest
            // chart copy.
            this.customizationParametersManager.Bind(updatedReport);

            return updatedReport;
        }

        /// <summary>
        /// Updates the <see cref="CustomizationParameters"/>.
        /// This method is required when chart is initially updated with customization property 
        /// set to existing customization.
        /// </summary>
        public void UpdateCustomizationFromReport(bool useExistingCustomization, string customizationText)
        {
            // When useExistingCustomization is false, the copy keeps its current settings instead
            // of being reset.
            var report = this.ApplyCustomizationAndConvertReportChart(useExistingCustomization);

            // ChartType was just set from this same report, so this yields RealTime for an unknown
            // type and the report's own type otherwise.
            var chartType = report.CustomizableChartType == CustomizableChartType.Unknown
                ? CustomizableChartType.RealTime
                : this.ChartType;
            // Falls back to defaults for the chart type when the text does not deserialize into a
            // customization.
            var chartCustomization = ModelSerializer.DeserializeString<ChartCustomization>(customizationText)
                                     ?? ChartCustomizationExtensions.CreateChartCustomization(chartType);

            if (!useExistingCustomization)
            {
                // Without existing customization, values are read back from the report chart into
                // the customization.
                report.FillCustomizationFromReportChart(chartCustomization);
            }

            this.customizationParametersManager.BeginUpdate();

            //reset parameters and apply existing customization
            try
            {
                // Defaults for the chart type are copied into the current parameters; only the
                // XML-specified properties of the loaded customization are then laid over them, so
                // unspecified ones keep their defaults.
                new ChartCustomizationViewModel(ChartCustomizationExtensions.CreateChartCustomization(chartType), this).CopyObjectProperties(this.CustomizationParameters);
                if (chartCustomization != null)
                {
                    new ChartCustomizationViewModel(chartCustomization, this).CopyXmlSpecifiedProperties(this.CustomizationParameters);
                }

                //reset original parameters
                this.originalCustomizationParameters = new ChartCustomizationViewModel(ChartCustomizationExtensions.CreateChartCustomization(chartType), this);
                // The baseline is rebuilt from the parameters just loaded, so HasChanges compares
                // later edits against this state.
                this.CustomizationParameters.CopyObjectProperties(this.originalCustomizationParameters);
            }
            finally
            {
                // In finally, so the manager leaves update mode even if copying fails.
                this.customizationParametersManager.EndUpdate();
            }
        }
        #endregion

        #region Error Handling

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the check and the call
        /// cannot null it; with no subscriber the message is dropped.
        /// </summary>
        protected internal virtual void RaiseErrorOccurred(string message)
        {
            var handler = this.ErrorOccurred;
            if (handler == null)
            {
                return;
            }

            handler.Invoke(this, message);
        }

        /// <summary>
        /// Same pattern as RaiseErrorOccurred; with no subscriber the requested size is ignored.
        /// </summary>
        protected virtual void RaiseResizeRequested(Size requestedSize)
        {
            var handler = this.ResizeRequested;
            if (handler == null)
            {
                return;
            }

            handler.Invoke(this, requestedSize);
        }
        #endregion
    }

}
