/*
 * Declares the contracts, enums and process-wide static slots that the import wizard's code builds
 * on, plus local COM declarations for the Word application's Quit event. Each holder class has
 * exactly one internal static Value field of a single type. Any code in the assembly can write or
 * read that field, so whatever is stored there is shared by every reader until it is overwritten.
 * Nothing here assigns these fields, so reference-typed slots are null until some caller sets
 * them. The interfaces only describe configuration sections, activation, source resolution,
 * conversion, importer creation and data-point notification; the implementations live elsewhere.
 */
#region

using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml.Linq;

#endregion

namespace ImportWizard
{
    /// <summary>
    /// Contract for one configuration section: BaseModel exposes the section's data as the common
    /// base model, InitializeAsync prepares it asynchronously and Refresh updates it again; the
    /// interface itself fixes no order between these calls.
    /// </summary>
    interface IConfigSection
    {
        /// <summary>
        /// Read-only here; implementers decide whether the returned model can change between reads.
        /// </summary>
        NormeRex.Desktop.Analysis.Models.ConfigSectionBase BaseModel
        {
            get;
        }

        /// <summary>
        /// Returns a Task so callers can await initialization instead of blocking the UI thread.
        /// </summary>
        System.Threading.Tasks.Task InitializeAsync();

        void Refresh();
    }
}

namespace ImportWizard
{
    /// <summary>
    /// The out modifier makes TModel covariant, since it appears only as a return type. For
    /// example, a provider of a class derived from ConfigSectionBase can be passed where
    /// IModelProvider&lt;ConfigSectionBase&gt; is expected. The interface does not require Model
    /// and BaseModel to return the same instance.
    /// </summary>
    interface IModelProvider<out TModel> : IConfigSection
        where TModel : NormeRex.Desktop.Analysis.Models.ConfigSectionBase
    {
        /// <summary>
        /// Typed access to the section model, so callers need no cast from BaseModel.
        /// </summary>
        TModel Model
        {
            get;
        }
    }
}

namespace ImportWizard
{
    /// <summary>
    /// Pairs a read-only IsActivated flag with Activate; nothing in the contract says what a second
    /// Activate call does.
    /// </summary>
    interface IActivatable
    {
        bool IsActivated
        {
            get;
        }

        void Activate();
    }
}

namespace ImportWizard
{
    /// <summary>
    /// Follows the Try pattern: the bool reports success, and C# forces every implementation to
    /// assign source even on the false path, so callers should use source only when the result is
    /// true.
    /// </summary>
    interface IImportSourceResolver
    {
        bool TryResolveSource(NormeRex.Desktop.DataImport.ImportSetout setout, out NormeRex.PlugIns.DataImport.ImportSource source);
    }
}

namespace ImportWizard
{
    /// <summary>
    /// Maps one ExportRequest to one ExportOutcome; any failure reporting has to go through the
    /// outcome or an exception.
    /// </summary>
    interface IConverter
    {
        ExportOutcome Convert(ExportRequest request);
    }
}

namespace ImportWizard
{
    sealed class ResultsExportBoxHolder
    {
        /// <summary>
        /// Holds a Box wrapping a ResultsExport, so code can replace the wrapped export without
        /// replacing this field.
        /// </summary>
        internal static Box<NormeRex.Data.Xml.ResultsExport> Value;

    }
}

namespace ImportWizard
{
    sealed class SupportedMeasurementsHolder
    {
        internal static NormeRex.Data.SupportedMeasurements Value;

    }
}

namespace ImportWizard
{
    sealed class CalculationLogsHolder
    {
        internal static NormeRex.PlugIns.IHasCalculationLogs Value;

    }
}

namespace ImportWizard
{
    sealed partial class MetaDataArrayHolder
    {
        /// <summary>
        /// The class is partial, so other declarations may add members. Value is an array that
        /// stays null until assigned, and readers must tell null apart from an empty array.
        /// </summary>
        internal static NormeRex.Data.Xml.MetaDataData[] Value;

    }
}

namespace ImportWizard
{
    sealed class ImportHolder
    {
        internal static NormeRex.Data.Xml.Import Value;

    }
}

namespace ImportWizard
{
    sealed class TypeHolder
    {
        /// <summary>
        /// Holds a System.Type, for example one that is later used for reflection; it is null until
        /// set.
        /// </summary>
        internal static System.Type Value;

    }
}

namespace ImportWizard
{
    sealed class ResultsExportPluginOptionsHolder
    {
        internal static NormeRex.Data.Xml.ResultsExportExportPluginOptions Value;

    }
}

namespace ImportWizard
{
    sealed class ReportHeaderHolder
    {
        internal static NormeRex.Data.Xml.ReportHeader Value;

    }
}

namespace ImportWizard
{
    sealed class ScriptFileViewModelHolder
    {
        internal static NormeRex.Desktop.Wizard.Steps.ViewModels.ScriptFileViewModel Value;

    }
}

namespace ImportWizard
{
    sealed class XDocumentHolder
    {
        /// <summary>
        /// One shared XDocument; a change made through any reader is seen by all the others because
        /// only the reference is stored.
        /// </summary>
        internal static XDocument Value;

    }
}

namespace ImportWizard
{
    sealed class ObjectHolder
    {
        /// <summary>
        /// Typed as Object, so readers have to cast it and the cast fails at run time if the stored
        /// type differs.
        /// </summary>
        internal static Object Value;

    }
}

namespace ImportWizard
{
    sealed class TableDataEnumeratorHolder
    {
        /// <summary>
        /// A shared enumerator keeps a single cursor, so every MoveNext by any reader advances it
        /// for all of them.
        /// </summary>
        internal static System.Collections.Generic.IEnumerator<NormeRex.Data.Report.ITableData> Value;

    }
}

namespace ImportWizard
{
    /// <summary>
    /// Values are explicit and contiguous from 0 to 2, and default(SetoutChoice) is First because
    /// an enum's default is 0.
    /// </summary>
    enum SetoutChoice
    {
        First = 0,
        Second = 1,
        Third = 2,
    }
}

namespace ImportWizard
{
    /// <summary>
    /// Creates an importer for a given ImportSetout; the setout is the only input the contract
    /// defines.
    /// </summary>
    interface IImporterProvider
    {
        NormeRex.Desktop.DataImport.IImporter CreateImporter(NormeRex.Desktop.DataImport.ImportSetout setout);
    }
}

namespace ImportWizard
{
    /// <summary>
    /// Switches some state on or off with a single bool argument.
    /// </summary>
    interface IToggle
    {
        void SetState(bool state);
    }
}

namespace ImportWizard
{
    sealed class CustomExportHolder
    {
        /// <summary>
        /// Value is typed Container2 and is null until assigned.
        /// </summary>
        internal static Container2 Value;

    }
}

namespace ImportWizard
{
    /// <summary>
    /// Four values from 0 to 3. Casting an int outside that range, such as (Level)7, still compiles
    /// and yields an unnamed value, so a switch over Level needs a default branch.
    /// </summary>
    enum Level
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
    }
}

namespace ImportWizard
{
    /// <summary>
    /// Seven contiguous steps from 0 to 6, so ordinal comparisons work: Step3 &gt; Step1 because 3
    /// &gt; 1.
    /// </summary>
    enum Stage2
    {
        Step0 = 0,
        Step1 = 1,
        Step2 = 2,
        Step3 = 3,
        Step4 = 4,
        Step5 = 5,
        Step6 = 6,
    }
}

namespace ImportWizard
{
    sealed class AdviceTableConditionHolder
    {
        internal static NormeRex.Data.Xml.AdviceTableCondition Value;

    }
}

namespace ImportWizard
{
    sealed class MatrixTypeListHolder
    {
        internal static System.Collections.Generic.List<NormeRex.Data.Xml.MatrixType> Value;

    }
}

namespace ImportWizard
{
    sealed class SelectableIntHolder
    {
        /// <summary>
        /// Holds a Selectable of int from the property-grid library.
        /// </summary>
        internal static NormeRex.PlugIns.PropertyGrid.Selectable<int> Value;

    }
}

namespace ImportWizard
{
    sealed class XsltOptionsHolder
    {
        internal static NormeRex.Data.Xml.ResultsExportXsltOptions Value;

    }
}

namespace ImportWizard
{
    sealed class ExportConfigurationHolder
    {
        internal static NormeRex.Desktop.Analysis.ViewModels.ExportConfiguration Value;

    }
}

namespace ImportWizard
{
    sealed class StreamWriterHolder
    {
        /// <summary>
        /// Holds a disposable writer in a static field; the holder never disposes or flushes it, so
        /// whoever assigns the writer owns its lifetime.
        /// </summary>
        internal static System.IO.StreamWriter Value;

    }
}

namespace ImportWizard
{
    sealed class ReportTemplateIdsWindowHolder
    {
        /// <summary>
        /// Holds a window instance, which WPF expects to be used from the thread that created it.
        /// </summary>
        internal static NormeRex.Desktop.Analysis.Views.ReportTemplateAvailableIdsWindow Value;

    }
}

namespace ImportWizard
{
    sealed class AssayResultsVersionHolder
    {
        internal static NormeRex.PlugIns.Packages.IAssayPackageResultsVersion Value;

    }
}

namespace ImportWizard
{
    sealed class Matrix1DHolder
    {
        internal static NormeRex.Data.Pmc.Matrix1D<Double> Value;

    }
}

namespace ImportWizard
{
    sealed class WordApplicationHolder
    {
        /// <summary>
        /// Keeps a COM reference to the Word application alive for as long as the field points at
        /// it.
        /// </summary>
        internal static Microsoft.Office.Interop.Word.Application Value;

    }
}

namespace ImportWizard
{
    sealed class StringSequenceHolder
    {
        internal static System.Collections.Generic.IEnumerable<String> Value;

    }
}

namespace ImportWizard
{
    /// <summary>
    /// Handler signature that receives only a notification id string.
    /// </summary>
    delegate void NotificationHandler(
        String notificationId);
}

namespace ImportWizard
{
    sealed class XElementHolder
    {
        internal static XElement Value;

    }
}

namespace ImportWizard
{
    sealed class EventArgsHolder
    {
        /// <summary>
        /// Holds a plain EventArgs, typed as the base class, so a derived args object loses its
        /// static type here.
        /// </summary>
        internal static System.EventArgs Value;

    }
}

namespace ImportWizard
{
    sealed class QualityControlHolder
    {
        internal static NormeRex.Data.Xml.QualityControl Value;

    }
}

namespace ImportWizard
{
    sealed class EvaluationHolder
    {
        internal static NormeRex.Data.Xml.EvaluationTableEvaluation Value;

    }
}

namespace ImportWizard
{
    sealed class StreamReaderHolder
    {
        /// <summary>
        /// Like the writer slot, the reader is never disposed by this holder.
        /// </summary>
        internal static System.IO.StreamReader Value;

    }
}

namespace ImportWizard
{
    /// <summary>
    /// Five options numbered 0 to 4, with Option1 as the default value.
    /// </summary>
    enum ImportOption
    {
        Option1 = 0,
        Option2 = 1,
        Option3 = 2,
        Option4 = 3,
        Option5 = 4,
    }
}

namespace ImportWizard
{
    sealed class HandleHolder
    {
        /// <summary>
        /// Value is typed CalibrationCurve.
        /// </summary>
        internal static CalibrationCurve Value;

    }
}

namespace ImportWizard
{
    /// <summary>
    /// Returns whether the handler takes this automatic-import result; callers decide what a false
    /// result means.
    /// </summary>
    interface IAutomaticImportHandler
    {
        bool Accept(
            NormeRex.Desktop.DataImport.AutomaticImportResult result);
    }
}

namespace ImportWizard
{
    sealed class FileStreamHolder
    {
        /// <summary>
        /// A FileStream kept here keeps its file handle open until the owner disposes it.
        /// </summary>
        internal static System.IO.FileStream Value;

    }
}

namespace ImportWizard
{
    sealed class SampleTypeArrayHolder
    {
        internal static NormeRex.Data.Xml.ProtocolWizardSettingsSampleType[] Value;

    }
}

namespace ImportWizard
{
    sealed class XmlNodeHolder
    {
        internal static System.Xml.XmlNode Value;

    }
}

namespace ImportWizard
{
    sealed class UserDataPositionsArrayHolder
    {
        internal static NormeRex.Data.Xml.AssayRunDetailsAssayUserDataPositions[] Value;

    }
}

namespace ImportWizard
{
    sealed class ImportTargetEnumeratorHolder
    {
        /// <summary>
        /// Another shared enumerator: all readers share one position in the import-target sequence.
        /// </summary>
        internal static System.Collections.Generic.IEnumerator<NormeRex.Desktop.DataImport.IImportTarget> Value;

    }
}

namespace ImportWizard
{
    sealed class TransformContentSequenceHolder
    {
        internal static System.Collections.Generic.IEnumerable<NormeRex.Data.Xml.TransformContentItem> Value;

    }
}

namespace ImportWizard
{
    sealed class StringHolder
    {
        /// <summary>
        /// Null until assigned, which is different from an empty string.
        /// </summary>
        internal static string Value;

    }
}

namespace ImportWizard
{
    sealed class FieldContainersHolder
    {
        internal static NormeRex.Data.Pmc.FieldContainers Value;

    }
}

namespace ImportWizard
{
    sealed class Win32DialogManagerHolder
    {
        internal static NormeRex.Desktop.Analysis.Win32DialogManager Value;

    }
}

namespace ImportWizard
{
    sealed class ContainersHolder
    {
        internal static NormeRex.Data.Pmc.Containers<Double> Value;

    }
}

namespace ImportWizard
{
    sealed class MetaDataListHolder
    {
        internal static System.Collections.Generic.List<NormeRex.PlugIns.ImportMethod.MetaData>
            Value;

    }
}

namespace ImportWizard
{
    sealed class AnalysisPlugInHolder
    {
        internal static NormeRex.PlugIns.Interfaces.IAnalysisPlugIn Value;

    }
}

namespace ImportWizard
{
    sealed class UserDataSourceArrayHolder
    {
        internal static NormeRex.Data.Xml.AssayRunDetailsAssayUserDataSource[]
            Value;

    }
}

namespace ImportWizard
{
    sealed class MatrixTransformHolder
    {
        internal static NormeRex.Data.Xml.MatrixTransformAnalysis Value;

    }
}

namespace ImportWizard
{
    sealed class StringEnumeratorHolder
    {
        /// <summary>
        /// String enumerator shared through one static cursor.
        /// </summary>
        internal static System.Collections.Generic.IEnumerator<String> Value;

    }
}

namespace ImportWizard
{
    /// <summary>
    /// The Description attributes attach display text that code can read through reflection via
    /// DescriptionAttribute. Protocol is 0, so it is the default value.
    /// </summary>
    enum ExportTarget
    {
        [System.ComponentModel.Description("Protocol")]
        Protocol = 0,
        [System.ComponentModel.Description("Results")]
        Results = 1,
    }
}

namespace ImportWizard
{
    sealed class PrintDialogHolder
    {
        internal static System.Windows.Controls.PrintDialog Value;

    }
}

namespace ImportWizard
{
    sealed class ReportLabelRuleArrayHolder
    {
        internal static NormeRex.Data.Xml.ReportLabelRule[] Value;

    }
}

namespace ImportWizard
{
    sealed class PropertyChangedCallbackHolder
    {
        /// <summary>
        /// Holds a WPF PropertyChangedCallback delegate for use when registering
        /// dependency-property metadata.
        /// </summary>
        internal static System.Windows.PropertyChangedCallback Value;

    }
}

namespace ImportWizard
{
    sealed class SandboxHolder
    {
        internal static NormeRex.PlugIns.IO.ISandbox Value;

    }
}

namespace ImportWizard
{
    sealed class AnalysisOutputsHolder
    {
        internal static NormeRex.Data.Analysis.AnalysisOutputs Value;

    }
}

namespace ImportWizard
{
    sealed class XObjectHolder
    {
        internal static System.Xml.Linq.XObject Value;

    }
}

namespace ImportWizard
{
    sealed class CustomExportMtaHolder
    {
        internal static NormeRex.PlugIns.Interfaces.Desktop.ICustomExportReportMTA Value;

    }
}

namespace ImportWizard
{
    /// <summary>
    /// Internal static class holding fixed constants.
    /// </summary>
    static class AppConstants
    {
        /// <summary>
        /// A const is substituted at compile time into every place that uses it.
        /// </summary>
        public const String ApplicationName = "NormeRex Desktop Analysis";
    }

}

namespace ImportWizard
{
    sealed class DataTemplateHolder
    {
        internal static System.Windows.DataTemplate Value;

    }
}

namespace ImportWizard
{
    sealed class WorkbookLockerHolder
    {
        internal static NormeRex.Common.Desktop.WorkbookLocker Value;

    }
}

namespace ImportWizard
{
    sealed class XmlAttributeHolder
    {
        internal static System.Xml.XmlAttribute Value;

    }
}

namespace ImportWizard
{
    sealed class DataPointReferenceSequenceHolder
    {
        internal static System.Collections.Generic.IEnumerable<NormeRex.Data.Pmc.DataPointReference>
            Value;

    }
}

namespace ImportWizard
{
    /// <summary>
    /// Source of data points with change notifications. Both events carry only the affected
    /// references, not the full set, while GetDataPoints returns a read-only list of the current
    /// points. ContainsFlag tests for one flag reference.
    /// </summary>
    interface IDataPointSource
    {
        event System.Action<System.Collections.Generic.IEnumerable<NormeRex.Data.Pmc.DataPointReference>> DataPointsAdded;

        event System.Action<System.Collections.Generic.IEnumerable<NormeRex.Data.Pmc.DataPointReference>> DataPointsRemoved;

        System.Collections.Generic.IReadOnlyList<NormeRex.Data.Pmc.DataPointReference> GetDataPoints();

        bool ContainsFlag(NormeRex.Data.Pmc.FlagReference flag);
    }
}

namespace ImportWizard
{
    sealed class DisposableHolder
    {
        /// <summary>
        /// Holds any IDisposable; the holder does nothing to dispose it.
        /// </summary>
        internal static System.IDisposable Value;

    }
}

namespace ImportWizard
{
    sealed class ExportSettingsArrayHolder
    {
        internal static NormeRex.Data.Xml.ExportWizardSettingsExport[] Value;

    }
}

namespace ImportWizard
{
    sealed class TokenHolder
    {
        /// <summary>
        /// Value is typed ITabbedImportTarget.
        /// </summary>
        internal static ITabbedImportTarget Value;

    }
}

namespace ImportWizard
{
    sealed class MatrixHolder
    {
        internal static NormeRex.Data.Pmc.IMatrix<Double> Value;

    }
}

namespace ImportWizard
{
    sealed class AssayResultsVersionListHolder
    {
        internal static System.Collections.Generic.List<NormeRex.PlugIns.Packages.IAssayPackageResultsVersion>
            Value;

    }
}

namespace ImportWizard
{
    sealed class ActionArrayHolder
    {
        /// <summary>
        /// An array of parameterless actions. Invoking them in index order is up to the caller, and
        /// a null element would throw when invoked.
        /// </summary>
        internal static System.Action[] Value;

    }
}

namespace ImportWizard
{
    sealed class ResultsExportHolder
    {
        internal static NormeRex.Data.Xml.ResultsExport Value;

    }
}

namespace ImportWizard
{
    sealed class HwndSourceHolder
    {
        /// <summary>
        /// Holds an HwndSource, the WPF host for a Win32 window handle.
        /// </summary>
        internal static HwndSource Value;

    }
}

namespace ImportWizard
{
    sealed class SelectableItemEnumeratorHolder
    {
        internal static System.Collections.Generic.IEnumerator<NormeRex.PlugIns.PropertyGrid.ISelectableItem>
            Value;

    }
}

namespace ImportWizard
{
    sealed class RawMatrixArrayHolder
    {
        /// <summary>
        /// Raw matrix array; both null and an empty array are possible states.
        /// </summary>
        internal static NormeRex.Data.Xml.RawMatrix[] Value;

    }
}

namespace ImportWizard
{
    sealed class IntegritySummaryHolder
    {
        internal static NormeRex.PlugIns.ImportMethod.IIntegrityValidationSummary
            Value;

    }
}

namespace ImportWizard
{
    sealed class PlateDataHolder
    {
        internal static NormeRex.Desktop.PlateControl.PlateControlData.PlateData Value;

    }
}

namespace ImportWizard
{
    sealed class TransformContentEnumeratorHolder
    {
        internal static System.Collections.Generic.IEnumerator<NormeRex.Data.Xml.TransformContentItem>
            Value;

    }
}

namespace ImportWizard
{
    sealed class ReferenceHolder
    {
        /// <summary>
        /// Value is typed VersionItemViewModel.
        /// </summary>
        internal static VersionItemViewModel Value;

    }
}

namespace ImportWizard
{
    sealed class ImageSourceHolder
    {
        internal static ImageSource Value;

    }
}

namespace ImportWizard
{
    sealed class TransformArrayHolder
    {
        internal static NormeRex.Data.Xml.Transform[] Value;

    }
}

namespace ImportWizard
{
    sealed class NotificationKindHolder
    {
        /// <summary>
        /// Holds an enum value, so it starts at that enum's zero value rather than null.
        /// </summary>
        internal static NormeRex.PlugIns.Saam.NotificationKind Value;

    }
}

namespace ImportWizard
{
    sealed class CalculationLoggerHolder2
    {
        internal static NormeRex.PlugIns.CalculationLogging.ICalculationLogger
            Value;

    }
}

namespace ImportWizard
{
    sealed class UIntListHolder
    {
        /// <summary>
        /// Shared mutable list; adding to it from several threads needs external locking.
        /// </summary>
        internal static System.Collections.Generic.List<uint> Value;

    }
}

namespace ImportWizard
{
    sealed class SelectableValueSequenceHolder
    {
        internal static System.Collections.Generic.IEnumerable<NormeRex.PlugIns.PropertyGrid.ISelectableValue>
            Value;

    }
}

namespace ImportWizard
{
    sealed class QualityControlResultHolder
    {
        internal static NormeRex.QualityControl.QualityControlAnalysisResult
            Value;

    }
}

namespace ImportWizard
{
    sealed class RoutedEventArgsHolder
    {
        /// <summary>
        /// Holds WPF routed-event arguments captured from a handler.
        /// </summary>
        internal static RoutedEventArgs Value;

    }
}

namespace ImportWizard
{
    sealed class ImportListParseSettingsHolder
    {
        internal static NormeRex.Data.Xml.ImportListParseSettings Value;

    }
}

namespace ImportWizard
{
    sealed class DependencyContainerHolder
    {
        /// <summary>
        /// Holds a dependency container reference shared by all readers.
        /// </summary>
        internal static NormeRex.PlugIns.IDependencyContainer Value;

    }
}

namespace ImportWizard
{
    sealed class AssayPackageResultsHolder
    {
        internal static NormeRex.PlugIns.Packages.IAssayPackageResults Value;

    }
}

namespace ImportWizard
{
    sealed class SelectableValueArrayHolder
    {
        internal static NormeRex.PlugIns.PropertyGrid.ISelectableValue[] Value;

    }
}

namespace ImportWizard
{
    sealed class ConfidenceIntervalHolder
    {
        internal static NormeRex.CurveFits.Data.ConfidenceInterval Value;

    }
}

namespace ImportWizard
{
    /// <summary>
    /// Flags enum with power-of-two values, so options combine bitwise. For example, Option1 |
    /// Option2 has the value 3, and (value &amp; Option2) != 0 tests for Option2. HasFlag(None) is
    /// true for every value because None is 0.
    /// </summary>
    [System.Flags]
    enum ExportOptions
    {
        None = 0,
        Option1 = 1,
        Option2 = 2,
    }
}

namespace ImportWizard
{
    sealed class TransformHolder
    {
        internal static NormeRex.Data.Xml.Transform Value;

    }
}

namespace ImportWizard
{
    sealed class StringListHolder
    {
        internal static System.Collections.Generic.List<String> Value;

    }
}

namespace ImportWizard
{
    sealed class ReportFooterHolder
    {
        internal static NormeRex.Data.Xml.ReportFooter Value;

    }
}

namespace ImportWizard
{
    sealed class RichTextMessageHolder
    {
        internal static NormeRex.RichTextMessage Value;

    }
}

namespace ImportWizard
{
    /// <summary>
    /// Each call to the stored Func returns a new Task&lt;bool&gt;, so invoking it twice starts the
    /// work twice.
    /// </summary>
    sealed class TaskFuncHolder
    {
        internal static System.Func<Task<Boolean>> Value;

    }
}

namespace ImportWizard
{
    sealed class EntryEnumeratorHolder
    {
        /// <summary>
        /// A shared cursor over ImportOutcome entries.
        /// </summary>
        internal static System.Collections.Generic.IEnumerator<ImportOutcome>
            Value;

    }
}

namespace ImportWizard
{
    sealed class UserLayoutTypeHolder
    {
        internal static NormeRex.Data.Xml.UserLayoutType Value;

    }
}

namespace ImportWizard
{
    sealed class XpsDocumentWriterHolder
    {
        /// <summary>
        /// Holds an XPS writer used to write documents, for example to a printer queue.
        /// </summary>
        internal static System.Windows.Xps.XpsDocumentWriter Value;

    }
}

namespace ImportWizard
{
    sealed class Position2DHolder
    {
        /// <summary>
        /// Holds a 2D position with double coordinates.
        /// </summary>
        internal static NormeRex.Data.Pmc.Position2D<Double> Value;

    }
}

namespace ImportWizard
{
    sealed class EvaluationVariablesHolder
    {
        internal static System.Collections.Generic.IEnumerable<NormeRex.Data.Xml.EvaluationResultsVariable>
            Value;

    }
}

namespace ImportWizard
{
    sealed class XAttributeHolder
    {
        internal static System.Xml.Linq.XAttribute Value;

    }
}

namespace ImportWizard
{
    sealed class PerformanceReportHolder
    {
        internal static NormeRex.Desktop.Performance.ApplicationPerformanceReport
            Value;

    }
}

namespace ImportWizard
{
    sealed class IntListHolder
    {
        /// <summary>
        /// Shared list of Int32 values, mutable by any reader.
        /// </summary>
        internal static System.Collections.Generic.List<Int32> Value;

    }
}

namespace ImportWizard
{
    sealed class BaseReportElementArrayHolder
    {
        internal static NormeRex.Data.Xml.BaseReportElement[] Value;

    }
}

namespace ImportWizard
{
    sealed class StringArrayHolder
    {
        internal static String[] Value;

    }
}

namespace ImportWizard
{
    sealed class CultureInfoHolder
    {
        /// <summary>
        /// Holds a CultureInfo; formatting that uses it depends on whatever culture was stored
        /// last.
        /// </summary>
        internal static System.Globalization.CultureInfo Value;

    }
}

namespace ImportWizard
{
    sealed class AssaySectionArrayHolder
    {
        /// <summary>
        /// Array of assaySection elements, null until assigned.
        /// </summary>
        internal static NormeRex.Data.Xml.assaySection[] Value;

    }
}

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// A COM event source interface dispatched through IDispatch. TypeIdentifier enables type
    /// equivalence, so the runtime treats this declaration as the same type as any other
    /// declaration with the same GUID. Only Quit is declared here.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.InterfaceType(
        global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch
    )]
    [global::System.Runtime.InteropServices.TypeIdentifier]
    [global::System.Runtime.InteropServices.Guid("00020A01-0000-0000-C000-000000000046")]
    public interface ApplicationEvents4
    {
        /// <summary>
        /// PreserveSig with InternalCall means the runtime's COM interop supplies the call, and
        /// DispId(2) binds Quit to the source member with that dispatch id.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(
             global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig
             | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall
         )]
        [global::System.Runtime.InteropServices.DispId(2)]
        void Quit();
    }
}

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// ComEventInterface ties this event interface to ApplicationEvents4, so adding a Quit handler
    /// makes the runtime connect a COM event sink. TypeIdentifier gives the scope and full name
    /// used for type equivalence.
    /// </summary>
    [global::System.Runtime.InteropServices.ComEventInterface(
        typeof(global::Microsoft.Office.Interop.Word.ApplicationEvents4),
        typeof(global::Microsoft.Office.Interop.Word.ApplicationEvents4))]
    [global::System.Runtime.InteropServices.TypeIdentifier(
        "00020905-0000-0000-c000-000000000046",
        "Microsoft.Office.Interop.Word.ApplicationEvents4_Event")]
    public interface ApplicationEvents4_Event
    {
        /// <summary>
        /// Raised when the application quits; handlers must be detached to drop the connection to
        /// the COM object.
        /// </summary>
        event global::Microsoft.Office.Interop.Word.ApplicationEvents4_QuitEventHandler Quit;
    }
}

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Parameterless handler type for Quit; the TypeIdentifier scope and name give it type
    /// equivalence like the interfaces above.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeIdentifier(
        "00020905-0000-0000-c000-000000000046",
        "Microsoft.Office.Interop.Word.ApplicationEvents4_QuitEventHandler")]
    public delegate
    void ApplicationEvents4_QuitEventHandler();
}
