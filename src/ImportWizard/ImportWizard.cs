/*
 * Supports the measurement-import wizard. It holds step view models that react to an import check
 * or a spreadsheet range choice, plus plain settings holders. When the file's measurements do not
 * match the target, the incompatible-measurements step shows a message. It enables Next only in
 * one case, and Next then leads to a cell-parsing settings step or a cell-selection step. The
 * cell-selection step loads the spreadsheet into a range-mode workbook selector and writes the
 * chosen range into the shared wizard context. It then runs the import behind a progress step,
 * which routes to a failure step or the auto-configuration step.
 */
namespace ImportWizard
{
	using NormeRex.Data;
	using NormeRex.Data.Cells;
	using NormeRex.Desktop.Dialogs;
	using NormeRex.PlugIns;
	using NormeRex.PlugIns.ImportMethod;
	using NormeRex.Data.Import;
	using NormeRex.PlugIns.DataImport;
	using NormeRex.Desktop.Wizard.Steps;
	using NormeRex.Data.Pmc;
	using System;
	using NormeRex.Desktop.Analysis.Helpers;
	using NormeRex.Data.Series;
	using System.Collections.Generic;
	using NormeRex.Desktop.DataImport;

	/// <summary>
	/// Wizard step shown when the file's measurements do not match the import target's
	/// measurements; it only offers a way forward for endpoint-only targets.
	/// </summary>
	internal class IncompatibleMeasurementsStepViewModel : ImportIntegrityStepViewModel
	{
		private string notification;

		/// <summary>
		/// Logs and throws ApplicationException when there is no target or the target has no
		/// Measurements. UpdateNotification depends on this, because it calls extension methods on
		/// the expected measurements without null checks.
		/// </summary>
		public IncompatibleMeasurementsStepViewModel(NormeRex.PlugIns.IDependencyContainer container)
			: base(container)
		{
			if (Context.Target?.Measurements == null)
			{
				base.Log.Error("IncompatibleMeasurementsStepViewModel is navigated for non-measurements import target or invalid parameters are provided.", LastExceptionHolder.LastException);
				throw new ApplicationException("Invalid application configuration. Please contact support for additional information.");
			}
		}

		public string Notification
		{
			get
			{
				return notification;
			}

			private set
			{
				notification = value;
			}
		}

		/// <summary>
		/// Builds the message from five parts: the expected sentence, the actual sentence tagged
		/// with the method name, two line breaks (a blank line) and the back-navigation hint. Back
		/// is always enabled here. Next is only ever switched on, never off, in this method.
		/// </summary>
		public void UpdateNotification(MeasurementsIncompatibleResult result)
		{
			SupportedMeasurements expected = Context.Target?.Measurements;
			SupportedMeasurements actual = result.ActualMeasurements;
			string[] parts = new string[5];
			parts[0] = $"This protocol expects {expected} {expected.GetLayoutDescriptionForProtocolName()} data. ";
			parts[1] = $"However, the file appears to contain {actual} {actual.GetLayoutDescriptionForProtocolName()} data [{result.MethodName}].";
			parts[2] = Environment.NewLine;
			parts[3] = Environment.NewLine;
			parts[4] = "Navigate back to select a measurement file to import that is compatible with this protocol.";
			Notification = string.Concat(parts);
			base.IsBackButtonAvailable = true;
			// Example: with CanContinue true and endpoint-only expected measurements, both the
			// continue hint and Next are added. If either condition is false, the method returns,
			// leaving Next as it was.
			if (!result.CanContinue || !expected.HasEndpointOnly())
			{
				return;
			}

			Notification = Notification + Environment.NewLine + "Or, continue through the wizard to specify how to import data from the selected measurement file.";
			base.IsNextButtonAvailable = true;
		}

		/// <summary>
		/// Forward navigation is gated solely by the flag that UpdateNotification sets.
		/// </summary>
		protected override bool CanMoveNext()
		{
			return base.IsNextButtonAvailable;
		}

		protected override void DoMoveNext()
		{
			base.RaiseNavigatingTo(CreateNextStep());
		}

		/// <summary>
		/// Excel file imports go to the cell-selection step, and all other files go to the
		/// cell-parsing settings step. Both are resolved from the dependency container.
		/// </summary>
		private IWizardStep CreateNextStep()
		{
			if (!Context.IsExcelFileImport)
			{
				return base.Container.Resolve<ParseCellsSettingsStep>();
			}

			return base.Container.Resolve<CellsSelectionStep>();
		}
	}

	/// <summary>
	/// Plain bag of import options with no logic. Every field keeps its default (false, 0 or null)
	/// until it is assigned.
	/// </summary>
	internal class ImportSettings
	{
		private bool usePlexContainers;

		private SupportedMeasurements measurements;

		private Containers<double> data;

		private FieldContainers fieldData;

		private bool isFieldDataReadOnly;

		private NormeRex.Data.Layout.LayoutDetails.BaseLayout layoutData;

		private bool isInMultipleContainerMode;

		private IEnumerable<MetaData> meta;

		private int defaultSelectedTabIndex;

		private bool isSourceTabAllowed;

		private string measurementsSource;

		private string[] containerIDs;

		private bool fieldDataExcluded;

		public ImportSettings()
		{
		}

		public bool UsePlexContainers
		{
			get
			{
				return usePlexContainers;
			}

			set
			{
				usePlexContainers = value;
			}
		}

		public SupportedMeasurements Measurements
		{
			get
			{
				return measurements;
			}

			set
			{
				measurements = value;
			}
		}

		public Containers<double> Data
		{
			get
			{
				return data;
			}

			set
			{
				data = value;
			}
		}

		public FieldContainers FieldData
		{
			get
			{
				return fieldData;
			}

			set
			{
				fieldData = value;
			}
		}

		public bool IsFieldDataReadOnly
		{
			get
			{
				return isFieldDataReadOnly;
			}

			set
			{
				isFieldDataReadOnly = value;
			}
		}

		public NormeRex.Data.Layout.LayoutDetails.BaseLayout LayoutData
		{
			get
			{
				return layoutData;
			}

			set
			{
				layoutData = value;
			}
		}

		public bool IsInMultipleContainerMode
		{
			get
			{
				return isInMultipleContainerMode;
			}

			set
			{
				isInMultipleContainerMode = value;
			}
		}

		public IEnumerable<MetaData> Meta
		{
			get
			{
				return meta;
			}

			set
			{
				meta = value;
			}
		}

		public int DefaultSelectedTabIndex
		{
			get
			{
				return defaultSelectedTabIndex;
			}

			set
			{
				defaultSelectedTabIndex = value;
			}
		}

		public bool IsSourceTabAllowed
		{
			get
			{
				return isSourceTabAllowed;
			}

			set
			{
				isSourceTabAllowed = value;
			}
		}

		public string MeasurementsSource
		{
			get
			{
				return measurementsSource;
			}

			set
			{
				measurementsSource = value;
			}
		}

		public string[] ContainerIDs
		{
			get
			{
				return containerIDs;
			}

			set
			{
				containerIDs = value;
			}
		}

		public bool FieldDataExcluded
		{
			get
			{
				return fieldDataExcluded;
			}

			set
			{
				fieldDataExcluded = value;
			}
		}
	}

	/// <summary>
	/// Title/value string pair with no logic; both start as null.
	/// </summary>
	internal class TitledValue
	{
		private string title;

		private string value;

		public TitledValue()
		{
		}

		public string Title
		{
			get
			{
				return title;
			}

			set
			{
				title = value;
			}
		}

		public string Value
		{
			get
			{
				return this.value;
			}

			set
			{
				// The "this." prefix targets the field. Without it, the setter would assign its
				// implicit value parameter to itself.
				this.value = value;
			}
		}
	}

	/// <summary>
	/// Plain bag of series table options with no validation. For example, NumRows and RepeatDefault
	/// accept any int, including zero or negative values.
	/// </summary>
	internal class SeriesSettings
	{
		private IEnumerable<string> rightColumnData;

		private ParamTableDetails details;

		private string leftColumnData;

		private bool enableRepeat;

		private LeftColumnType leftColumnType;

		private RightColumnType rightColumnType;

		private int numRows;

		private int repeatDefault;

		private string sampleTypeColor;

		private SeriesOptions seriesOptions;

		private bool leftColumnContainsIcons;

		public SeriesSettings()
		{
		}

		public IEnumerable<string> RightColumnData
		{
			get
			{
				return rightColumnData;
			}

			set
			{
				rightColumnData = value;
			}
		}

		public ParamTableDetails Details
		{
			get
			{
				return details;
			}

			set
			{
				details = value;
			}
		}

		public string LeftColumnData
		{
			get
			{
				return leftColumnData;
			}

			set
			{
				leftColumnData = value;
			}
		}

		public bool EnableRepeat
		{
			get
			{
				return enableRepeat;
			}

			set
			{
				enableRepeat = value;
			}
		}

		public LeftColumnType LeftColumnType
		{
			get
			{
				return leftColumnType;
			}

			set
			{
				leftColumnType = value;
			}
		}

		public RightColumnType RightColumnType
		{
			get
			{
				return rightColumnType;
			}

			set
			{
				rightColumnType = value;
			}
		}

		public int NumRows
		{
			get
			{
				return numRows;
			}

			set
			{
				numRows = value;
			}
		}

		public int RepeatDefault
		{
			get
			{
				return repeatDefault;
			}

			set
			{
				repeatDefault = value;
			}
		}

		public string SampleTypeColor
		{
			get
			{
				return sampleTypeColor;
			}

			set
			{
				sampleTypeColor = value;
			}
		}

		public SeriesOptions SeriesOptions
		{
			get
			{
				return seriesOptions;
			}

			set
			{
				seriesOptions = value;
			}
		}

		public bool LeftColumnContainsIcons
		{
			get
			{
				return leftColumnContainsIcons;
			}

			set
			{
				leftColumnContainsIcons = value;
			}
		}
	}

	/// <summary>
	/// Wizard step where the user picks a cell range in the spreadsheet. The import runs from that
	/// range.
	/// </summary>
	internal class CellSelectionStepViewModel : CellsImportStepViewModelBase<ImportWorkbookViewModel>
	{
		private readonly ImportWizardContext context;

		private readonly IImportManager importManager;

		public CellSelectionStepViewModel(IDependencyContainer container)
			: base(container)
		{
			// Resolved once at construction. Settings and Context both return this same
			// ImportWizardContext instance, seen through different types.
			context = base.Container.Resolve<ImportWizardContext>();
			importManager = base.Container.Resolve<IImportManager>();
			base.IsNextButtonAvailable = true;
			base.IsBackButtonAvailable = true;
		}

		/// <summary>
		/// Exposes the context to the base class through its base type.
		/// </summary>
		protected override ImportWizardContextBase Settings => Context;

		protected override string WizardTitle => "Import Wizard";

		private ImportWizardContext Context => context;

		private IImportManager ImportManager => importManager;

		protected override void InitWorkbook()
		{
			// The selector has a range mode and a single-cell mode only: list targets select their cells
			// as a range, as other targets do. This must be set before the file loads so the first
			// selection follows the mode.
			base.Workbook.SelectionMode = CellSelectionMode.Range;
			base.Workbook.InitializeFromFile(Settings.SpreadsheetFile);
		}

		/// <summary>
		/// Clears the stored range after the base handling, so the range chosen on this step is
		/// dropped when going back. DoMoveNext stores it again on the next forward move.
		/// </summary>
		protected override void OnMoveBack()
		{
			base.OnMoveBack();
			Settings.CellsRange = null;
		}

		/// <summary>
		/// The range is written to the context before the progress step is created. The context
		/// therefore already holds it when ProcessImport runs.
		/// </summary>
		protected override void DoMoveNext()
		{
			if (!ValidateSelection())
			{
				return;
			}

			Settings.CellsRange = base.Workbook.Selection;
			base.RaiseNavigatingTo(base.StepFactory.CreateProgress(ProcessImport));
		}

		/// <summary>
		/// A null, empty or whitespace-only selection shows a warning and blocks navigation.
		/// </summary>
		private bool ValidateSelection()
		{
			if (!string.IsNullOrWhiteSpace(base.Workbook.Selection))
			{
				return true;
			}

			ShowInvalidSelectionWarning();
			return false;
		}

		/// <summary>
		/// Stores the result in the context even when it is null or failed. Routing works as
		/// follows: null leads to the generic error, a failed InvalidNumericImportResult to a
		/// formatted numeric error, any other failure to its own message, and success to the
		/// auto-configuration step.
		/// </summary>
		private IWizardStep ProcessImport()
		{
			IImportResult result = RunImport();
			Context.Result = result;
			if (result != null)
			{
				if (!result.Success)
				{
					if (result is InvalidNumericImportResult)
					{
						return base.StepFactory.CreateFailure(CreateInvalidNumericError(result));
					}

					return base.StepFactory.CreateFailure(new ErrorDetails(result.ErrorMessage));
				}

				return base.StepFactory.Create<AutoImportConfigurationStep>();
			}

			return base.StepFactory.CreateFailure(base.GetGenericImportError());
		}

		/// <summary>
		/// Converts the rich-text message to plain text and uses it as a format string with the
		/// target name as argument {0}. It then converts the result back to rich text and hides the
		/// online and fix-prompt buttons.
		/// </summary>
		private ErrorDetails CreateInvalidNumericError(IImportResult result)
		{
			return new ErrorDetails(StringToRichTextMessageConverter.ToRichText(string.Format(RichTextMessageToTextConverter.ToText(result.ErrorMessage), Context.Target.GetDataImportTargetName())))
			{
				HideOnlineButton = true,
				HideFixPrompt = true
			};
		}

		/// <summary>
		/// Logs the start, then imports the selected file using a configuration built from the
		/// current context and the target's data type.
		/// </summary>
		private IImportResult RunImport()
		{
			base.LogImportStarted();
			return ImportManager.Import(Context.FileSelection, Context.CreateImportConfiguration(), Context.Target.DataType, false, false);
		}
	}

	/// <summary>
	/// Spreadsheet selector whose Selection is set only from selection-change events.
	/// </summary>
	internal class ImportWorkbookViewModel : WorkbookSelectorViewModelBase
	{
		private string selection;

		public ImportWorkbookViewModel(NormeRex.PlugIns.IO.ISandboxBuilder sandboxBuilder, NormeRex.PlugIns.Logging.ILog log)
			: base(sandboxBuilder, log)
		{
		}

		public string Selection
		{
			get
			{
				return selection;
			}

			private set
			{
				// Set raises a change notification for "Selection" so bound views update.
				Set(ref selection, value, "Selection");
			}
		}

		public void InitializeFromFile(IImportFile file)
		{
			Init(file);
		}

		protected override void OnSelectionChanged(SpreadsheetGear.Windows.Controls.RangeSelectionChangedEventArgs e)
		{
			// Stores the range text after ImportCellsHelper.RemoveFileName has processed it, so
			// Selection holds the range without the file-name part.
			Selection = ImportCellsHelper.RemoveFileName(e.RangeSelection.ToString());
		}
	}
}
