/*
 * Acts as the editing hub between views and a matrix transform analysis model. Each public edit
 * method changes the model in place, calls WriteConfigToXml to serialize it back into ConfigXml,
 * and raises fine-grained events (added, removed, moved, id, name or description changed) so views
 * can patch what they show instead of reloading. Loading goes through ApplyConfigXml and
 * ParseConfigXml, which validate and normalize the text, deserialize it and swap Model; the Model
 * setter rebuilds the correctors, collection builders and matrix collection bound to that
 * instance. InitializeInternalMatrixProperties recomputes the derived matrix lists and the default
 * endpoint and XY ids, which new tables, rows and reports start from. The _isLoaded flag, set by
 * CorrectLoadedConfigXml, splits startup from editing: before it is set, XML changes only update
 * the cached text, and afterwards they also raise SaveRequested and ConfigXmlChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NormeRex.Analysis.Matrices;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.AnalysisExtensions;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.MatrixTransform.EditorControl.Models;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.PlugIns.Saam;
using TransformReportContentCorrector = NormeRex.MatrixTransform.EditorControl.TransformReportContentCorrector;
using MatrixCollectionBuilder = NormeRex.MatrixTransform.EditorControl.AnalysisExtensions.MatrixCollectionBuilder;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;

namespace NormeRex.MatrixTransform.EditorControl
{
    public partial class TransformsDataHub: IMatrixTransformAnalysisEditor
    {
        /// <summary>
        /// Returned as the validation error by GetAreScriptItemsEqual, and through it by
        /// ValidateConfigXml, whenever scripts may not be modified and the script reports in the
        /// new text differ from the current ones.
        /// </summary>
        private const string ScriptEditSecurityMessage = "You do not have permission to create, remove or edit scripts. Please contact your system administrator for more information.";
        /// <summary>
        /// These five names are compared with the PropertyName of external context notifications in
        /// OnExternalContextUpdated; the first four map to the change flags passed on in
        /// ExternalContextChanged, and Units triggers the unit sync.
        /// </summary>
        private const string SampleTypesPropertyName = "SampleTypes";
        private const string SampleTablesPropertyName = "SampleTables";
        private const string MatrixTablesPropertyName = "MatrixTables";
        private const string SampleNamesPropertyName = "SampleNames";
        private const string UnitsPropertyName = "Units";

        /// <summary>
        /// False until CorrectLoadedConfigXml runs. While it is false, WriteConfigToXml refreshes
        /// ConfigXml without raising SaveRequested or ConfigXmlChanged, and ApplyConfigXml seeds
        /// sample types and supported measurements and returns before raising ConfigXmlReloaded.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Keys of SampleTypesInfo, filled by UpdateSampleTypes. The list is null until the first
        /// full context update or load, and every TransformFactory created by GetTransformFactory
        /// receives it.
        /// </summary>
        private List<int> _sampleTypes;
        /// <summary>
        /// Backing field of Model. GetMatrixSettingsFactory reads it directly, and assigning it
        /// here would skip the setter, so the correctors and builders would keep acting on the
        /// previous model.
        /// </summary>
        private MatrixTransformAnalysis _mtaModel;

        /// <summary>
        /// Set by InitEndpointMatrices whenever the matrix lists are rebuilt; new evaluation,
        /// validation and advice tables, their new rows and new reports all start out referencing
        /// this id.
        /// </summary>
        private string DefaultEndpointMatrixId { get; set; }
        /// <summary>
        /// Set by InitXYMatrices to the first XY matrix id, or to "Undefined" when there is none;
        /// AddReport passes it to AddReportItem next to the endpoint default.
        /// </summary>
        private string DefaultXYMatrixId { get; set; }

        /// <summary>
        /// Report types that CanAddReport allows only once. The property has only a getter, so by
        /// the language rules it can be assigned only in a constructor and the set stays fixed for
        /// the hub's lifetime.
        /// </summary>
        private Type[] SingletonReportTypes { get; }
        /// <summary>
        /// The four services below are expression-bodied properties, so each read calls Resolve on
        /// the container again instead of using a cached instance.
        /// </summary>
        private IDependencyContainer Container { get; }
        private IAssayData AssayData => Container.Resolve<IAssayData>();
        private ISaamProvider SaamProvider => Container.Resolve<ISaamProvider>();
        private ICommonSettings CommonSettings => Container.Resolve<ICommonSettings>();
        private INotificationService NotificationService => Container.Resolve<INotificationService>();
        /// <summary>
        /// The correctors and the two collection builders are all constructed around one model
        /// instance and are replaced each time Model is set, so after a parse they never act on the
        /// model that was swapped out.
        /// </summary>
        private ReportContentCorrector ReportContentCorrector { get; set; }
        private TransformMatrixCorrector TransformMatrixCorrector { get; set; }
        private MatrixReportContentCorrector MatrixReportContentCorrector { get; set; }
        private TransformReportContentCorrector TransformReportContentCorrector { get; set; }
        private TransformOutputVariableCorrector TransformOutputVariableCorrector { get; set; }
        private TransformCollectionBuilder TransformCollectionBuilder { get; set; }
        private MatrixCollectionBuilder MatrixCollectionBuilder { get; set; }

        /// <summary>
        /// Transforms and Reports are null when the model lacks the transforms or report element.
        /// All six collection properties read Model directly, so reading any of them while Model is
        /// still null throws a NullReferenceException.
        /// </summary>
        public IEnumerable<Transform> Transforms => Model.Transforms?.Transform;
        public IEnumerable<MatrixSettings> Matrices => Model.Matrices;
        public IEnumerable<EvaluationTable> EvaluationTables => Model.EvaluationTables;
        public IEnumerable<ValidationTable> ValidationTables => Model.ValidationTables;
        public IEnumerable<AdviceTable> AdviceTables => Model.AdviceTables;
        public IEnumerable<ReportItemBase> Reports => Model.Report?.Items;
        /// <summary>
        /// Passed to the model whenever a table or report item is created, together with
        /// IsMultiplex, so new items match the current assay layout.
        /// </summary>
        public assayLayoutsType AssayMode { get; set; }
        /// <summary>
        /// Holds the last text that was parsed or serialized. WriteConfigToXml compares new
        /// serializations with it to detect real changes, and GetAreScriptItemsEqual treats it as
        /// the previous configuration when checking script edits.
        /// </summary>
        public string ConfigXml { get; private set; }
        /// <summary>
        /// Result of the last validation in ParseConfigXml. While it is false,
        /// InitializeInternalMatrixProperties leaves all matrix lists and default ids untouched.
        /// </summary>
        public bool IsXmlValid { get; private set; }

        /// <summary>
        /// Copied from the isConfigXmlChanged argument on each ApplyConfigXml call made after
        /// loading; it decides there whether the load-time corrections run before
        /// ConfigXmlReloaded.
        /// </summary>
        public bool AllowRaiseConfigXmlChanged { get; private set; }
        public IExternalContext ExternalContext { get; private set; }

        /// <summary>
        /// False when there is no external context or when it is not a protocol context; otherwise
        /// it follows the measurements' plex container setting.
        /// </summary>
        public bool IsMultiplex => (ExternalContext as IProtocolContext)?.Measurements.UsePlexContainers ?? false;

        /// <summary>
        /// These lists stay null until the first InitializeInternalMatrixProperties call with valid
        /// XML, so HasEndpointLikeMatrices and HasXYMatrices must not be read before then, since
        /// Any on a null list throws.
        /// </summary>
        public IReadOnlyList<RawMatrix> FieldData { get; private set; }
        public IReadOnlyList<OutputMatrix> NumericFields { get; private set; }
        public IReadOnlyList<OutputMatrix> StringFields { get; private set; }
        public IReadOnlyList<OutputMatrix> CalculatedMatrices { get; private set; }
        public IReadOnlyList<OutputMatrix> RawMatrices { get; private set; }

        public IReadOnlyList<OutputMatrix> EndpointMatrices { get; private set; }
        public IReadOnlyList<OutputMatrix> XYMatrices { get; private set; }
        public IReadOnlyList<OutputMatrix> ScanMatrices { get; private set; }

        /// <summary>
        /// Numeric fields count as endpoint-like, matching the fallback InitEndpointMatrices uses
        /// for DefaultEndpointMatrixId when no endpoint matrix exists.
        /// </summary>
        public bool HasEndpointLikeMatrices => EndpointMatrices.Any() || NumericFields.Any();
        public bool HasXYMatrices => XYMatrices.Any();

        public bool IsMultipleItemsUpdated { get; set; }

        /// <summary>
        /// Maps each sample type key to its text as returned by GetLayoutSampleTypesInfo; replaced
        /// as a whole on every sample type update, never edited in place.
        /// </summary>
        public Dictionary<int, string> SampleTypesInfo { get; private set; }
        public IEnumerable<int> SampleTypes => _sampleTypes;
        public SupportedMeasurements SupportedMeasurements { get; private set; }
        /// <summary>
        /// Names applied through ApplyMatrixNames and handed to the matrix collection builder on
        /// every rebuild; it stays null until a non-null list is applied.
        /// </summary>
        private List<string> MatrixNames { get; set; }
        /// <summary>
        /// Rebuilt only by InitializeMatrixCollection. Axis updates, GetMatrixName and the
        /// transform chain helper read it, so between a model edit and the next rebuild it still
        /// describes the previous state.
        /// </summary>
        public IMatrixCollection MatrixCollection { get; private set; }

        /// <summary>
        /// Assigning the model has side effects: the setter re-creates every corrector and
        /// collection builder for the new instance and then rebuilds the matrix collection, which
        /// only happens once supported measurements are known.
        /// </summary>
        public MatrixTransformAnalysis Model
        {
            get => _mtaModel;
            private set
            {
                // The field is assigned before the initializers run, because
                // InitializeMatrixCollection reads Model and must see the new instance.
                _mtaModel = value;
                InitializeMtaModelCorrectors(_mtaModel);
                InitializeTransformListModifiers(_mtaModel);
                InitializeMatrixCollection();
            }
        }

        #region events

        #region TransformsChanged
        /// <summary>
        /// Each Raise method below only builds its event args and invokes the handlers if any are
        /// subscribed; none of them changes the model, so callers decide the order of model edits
        /// and notifications.
        /// </summary>
        public event EventHandler<ItemAddedEventArgs<Transform>> TransformAdded;
        private void RaiseTransformAdded(Transform transform, int position)
        {
            var addedEvent = new ItemAddedEventArgs<Transform>(transform, position);
            TransformAdded?.Invoke(this, addedEvent);
        }

        public event EventHandler<ItemRemovedEventArgs> TransformRemoved;
        private void RaiseTransformRemoved(int removedIndex)
        {
            var removedEvent = new ItemRemovedEventArgs(removedIndex);
            TransformRemoved?.Invoke(this, removedEvent);
        }

        public event EventHandler<ItemValueChangedEventArgs<Transform>> TransformUpdated;
        internal void RaiseTransformUpdated(int updatedIndex)
        {
            // The event carries the transform now at that index, so it must be raised after the
            // model has been updated.
            var updatedEvent = new ItemValueChangedEventArgs<Transform>(updatedIndex, Model.Transforms.Transform[updatedIndex]);
            TransformUpdated?.Invoke(this, updatedEvent);
        }

        public event EventHandler<EditorControlTransformsEventArgs> TransformInputUpdated;
        private void RaiseTransformInputUpdated(int updatedTransformIndex, string newInputId)
        {
            // The index passed to views is one-based.
            var updatedEvent = new EditorControlTransformsEventArgs(updatedTransformIndex + 1, newInputId);
            TransformInputUpdated?.Invoke(this, updatedEvent);
        }
        #endregion
        #region MatricesChanged

        /// <summary>
        /// position is the transform insert position, not an index into any matrix list;
        /// AddTransform raises one MatrixAdded per output matrix, all with the same position.
        /// </summary>
        public event EventHandler<MatrixAddedEventArgs> MatrixAdded;
        private void RaiseMatrixAdded(string id, string name, int position)
        {
            var updatedEvent = new MatrixAddedEventArgs(id, name, position);
            MatrixAdded?.Invoke(this, updatedEvent);
        }

        public event EventHandler<MatrixRemovedEventArgs> MatrixRemoved;
        /// <summary>
        /// Matrices are identified to views by id alone, whereas transforms, tables and reports are
        /// identified by index.
        /// </summary>
        private void RaiseMatrixRemoved(string id)
        {
            var updatedEvent = new MatrixRemovedEventArgs(id);
            MatrixRemoved?.Invoke(this, updatedEvent);
        }

        public event EventHandler<MatricesIdsUpdatedEventArgs> MatrixIdUpdated;
        private void RaiseMatrixIdUpdated(IReadOnlyDictionary<string, string> updatedMatricesIds)
        {
            // Empty change sets raise nothing, so callers may pass dictionaries without checking
            // them.
            if (!updatedMatricesIds.Any())
            {
                return;
            }

            var updatedEvent = new MatricesIdsUpdatedEventArgs(updatedMatricesIds);
            MatrixIdUpdated?.Invoke(this, updatedEvent);
        }

        public event EventHandler<MatricesNamesUpdatedEventArgs> MatrixNameUpdated;
        /// <summary>
        /// Same rule as for ids: an empty dictionary raises nothing, which ValidateMatrixUpdated
        /// relies on when it always passes its possibly empty dictionary.
        /// </summary>
        private void RaiseMatrixNameUpdated(IReadOnlyDictionary<string, string> updatedMatricesNames)
        {
            if (!updatedMatricesNames.Any())
            {
                return;
            }

            var updatedEvent = new MatricesNamesUpdatedEventArgs(updatedMatricesNames);
            MatrixNameUpdated?.Invoke(this, updatedEvent);
        }
        #endregion
        #region EvaluationsChanged

        public event EventHandler<ItemAddedEventArgs<IExpressionTable>> EvaluationTableAdded;
        private void RaiseEvaluationTableAdded(EvaluationTable evaluation, int position)
        {
            var addedEvent = new ItemAddedEventArgs<IExpressionTable>(evaluation, position);
            EvaluationTableAdded?.Invoke(this, addedEvent);
        }

        public event EventHandler<StringItemValueChangedEventArgs> EvaluationTableIdUpdated;
        /// <summary>
        /// Raised by RaiseReportIdsChangedIfShould after an evaluation table has taken over the new
        /// id of its report, with the table's index and that new id.
        /// </summary>
        private void RaiseEvaluationTableUpdated(int updatedEvaluationTableIndex, string evaluationsTableId)
        {
            var updatedEvent = new StringItemValueChangedEventArgs(updatedEvaluationTableIndex, evaluationsTableId);
            EvaluationTableIdUpdated?.Invoke(this, updatedEvent);
        }

        public event EventHandler<ItemRemovedEventArgs> EvaluationTableRemoved;
        private void RaiseEvaluationTableRemoved(int removedEvaluationIndex)
        {
            var removedEvent = new ItemRemovedEventArgs(removedEvaluationIndex);
            EvaluationTableRemoved?.Invoke(this, removedEvent);
        }

        public event EventHandler<SubItemAddedEventArgs<IExpressionTableItem>> EvaluationAdded;
        /// <summary>
        /// Reports the table's last evaluation as the added one, so it must be called directly
        /// after AddEvaluation appends it.
        /// </summary>
        private void RaiseEvaluationAdded(int evaluationTableIndex)
        {
            var evaluationTable = Model.EvaluationTables[evaluationTableIndex];

            var addedEvent = new SubItemAddedEventArgs<IExpressionTableItem>(
                evaluationTableIndex,
                evaluationTable.Evaluation.Last());

            EvaluationAdded?.Invoke(this, addedEvent);
        }

        public event EventHandler<SubItemRemovedEventArgs> EvaluationRemoved;
        private void RaiseEvaluationRemoved(int evaluationTableIndex, int removedEvaluationIndex)
        {
            var removedEvent = new SubItemRemovedEventArgs(evaluationTableIndex, removedEvaluationIndex);
            EvaluationRemoved?.Invoke(this, removedEvent);
        }

        public event EventHandler<SubItemMovedEventArgs> EvaluationMoved;
        private void RaiseEvaluationMoved(int evaluationTableIndex, int oldIndex, int newIndex)
        {
            var movedEvent = new SubItemMovedEventArgs(evaluationTableIndex, oldIndex, newIndex);
            EvaluationMoved?.Invoke(this, movedEvent);
        }

        public event EventHandler<SubItemValueChangedEventArgs> EvaluationDescriptionChanged;
        private void RaiseEvaluationDescriptionChanged(int tableIndex, int evalIndex, string desc)
        {
            var desChangedEvent = new SubItemValueChangedEventArgs(tableIndex, evalIndex, desc);
            EvaluationDescriptionChanged?.Invoke(this, desChangedEvent);
        }
        #endregion
        #region ValidationsChanged

        public event EventHandler<ItemAddedEventArgs<IExpressionTable>> ValidationTableAdded;
        private void RaiseValidationTableAdded(ValidationTable validation, int position)
        {
            var addedEvent = new ItemAddedEventArgs<IExpressionTable>(validation, position);
            ValidationTableAdded?.Invoke(this, addedEvent);
        }

        public event EventHandler<StringItemValueChangedEventArgs> ValidationTableUpdated;
        private void RaiseValidationTableUpdated(int updatedValidationIndex, string validationsTableId)
        {
            var updatedEvent = new StringItemValueChangedEventArgs(updatedValidationIndex, validationsTableId);
            ValidationTableUpdated?.Invoke(this, updatedEvent);
        }

        public event EventHandler<ItemRemovedEventArgs> ValidationTableRemoved;
        private void RaiseValidationTableRemoved(int removedValidationIndex)
        {
            var removedEvent = new ItemRemovedEventArgs(removedValidationIndex);
            ValidationTableRemoved?.Invoke(this, removedEvent);
        }

        public event EventHandler<SubItemAddedEventArgs<IExpressionTableItem>> ConditionAdded;
        /// <summary>
        /// Like RaiseEvaluationAdded, the new condition is taken to be the table's last, so this
        /// must follow AddCondition directly.
        /// </summary>
        private void RaiseConditionAdded(int validationIndex)
        {
            var evaluationTable = Model.ValidationTables[validationIndex];

            var addedEvent = new SubItemAddedEventArgs<IExpressionTableItem>(
                validationIndex, evaluationTable.Condition.Last());

            ConditionAdded?.Invoke(this, addedEvent);
        }

        public event EventHandler<SubItemRemovedEventArgs> ConditionRemoved;
        private void RaiseConditionRemoved(int validationIndex, int removedConditionIndex)
        {
            var removedEvent = new SubItemRemovedEventArgs(validationIndex, removedConditionIndex);
            ConditionRemoved?.Invoke(this, removedEvent);
        }

        public event EventHandler<SubItemMovedEventArgs> ConditionMoved;
        private void RaiseConditionMoved(int validationIndex, int oldIndex, int newIndex)
        {
            var movedEvent = new SubItemMovedEventArgs(validationIndex, oldIndex, newIndex);
            ConditionMoved?.Invoke(this, movedEvent);
        }

        public event EventHandler<SubItemValueChangedEventArgs> ConditionDescriptionChanged;
        private void RaiseConditionDescriptionChanged(int tableIndex, int conditionIndex, string desc)
        {
            var desChangedEvent = new SubItemValueChangedEventArgs(tableIndex, conditionIndex, desc);
            ConditionDescriptionChanged?.Invoke(this, desChangedEvent);
        }
        #endregion
        #region AdvicesChanged

        public event EventHandler<ItemAddedEventArgs<IExpressionTable>> AdviceTableAdded;
        private void RaiseAdviceTableAdded(AdviceTable table, int position)
        {
            var addedEvent = new ItemAddedEventArgs<IExpressionTable>(table, position);
            AdviceTableAdded?.Invoke(this, addedEvent);
        }

        public event EventHandler<StringItemValueChangedEventArgs> AdviceTableUpdated;
        private void RaiseAdviceTableUpdated(int updatedAdviceIndex, string tableId)
        {
            var updatedEvent = new StringItemValueChangedEventArgs(updatedAdviceIndex, tableId);
            AdviceTableUpdated?.Invoke(this, updatedEvent);
        }

        public event EventHandler<ItemRemovedEventArgs> AdviceTableRemoved;
        private void RaiseAdviceTableRemoved(int removedAdviceIndex)
        {
            var removedEvent = new ItemRemovedEventArgs(removedAdviceIndex);
            AdviceTableRemoved?.Invoke(this, removedEvent);
        }

        public event EventHandler<SubItemAddedEventArgs<IExpressionTableItem>> AdviceConditionAdded;
        /// <summary>
        /// The added advice condition is taken to be the table's last, so this must run right after
        /// AddAdviceCondition appends it.
        /// </summary>
        private void RaiseAdviceConditionAdded(int adviceIndex)
        {
            AdviceTable adviceTable = Model.AdviceTables[adviceIndex];

            SubItemAddedEventArgs<IExpressionTableItem> addedEvent =
                new SubItemAddedEventArgs<IExpressionTableItem>(
                    adviceIndex, adviceTable.Condition.Last());

            AdviceConditionAdded?.Invoke(this, addedEvent);
        }

        public event EventHandler<SubItemRemovedEventArgs> AdviceConditionRemoved;
        private void RaiseAdviceConditionRemoved(int adviceIndex, int removedConditionIndex)
        {
            SubItemRemovedEventArgs removedEvent =
                new SubItemRemovedEventArgs(adviceIndex, removedConditionIndex);
            AdviceConditionRemoved?.Invoke(this, removedEvent);
        }

        public event EventHandler<SubItemMovedEventArgs> AdviceConditionMoved;
        private void RaiseAdviceConditionMoved(int adviceIndex, int oldIndex, int newIndex)
        {
            SubItemMovedEventArgs movedEvent = new SubItemMovedEventArgs(adviceIndex, oldIndex, newIndex);
            AdviceConditionMoved?.Invoke(this, movedEvent);
        }

        public event EventHandler<SubItemValueChangedEventArgs> AdviceConditionDescriptionChanged;

        private void RaiseAdviceConditionDescriptionChanged(int tableIndex, int adviceConditionIndex, string desc)
        {
            SubItemValueChangedEventArgs desChangedEvent =
                new SubItemValueChangedEventArgs(tableIndex, adviceConditionIndex, desc);
            AdviceConditionDescriptionChanged?.Invoke(this, desChangedEvent);
        }
        #endregion
        #region ReportChanged
        public event EventHandler<ItemAddedEventArgs<ReportItemBase>> ReportAdded;
        /// <summary>
        /// position is the index in Report.Items; every caller here passes Items.Length - 1 because
        /// new report items are appended at the end.
        /// </summary>
        private void RaiseReportAdded(ReportItemBase addedReportItem, int position)
        {
            var addedEvent = new ItemAddedEventArgs<ReportItemBase>(addedReportItem, position);
            ReportAdded?.Invoke(this, addedEvent);
        }

        public event EventHandler<ItemRemovedEventArgs> ReportRemoved;
        private void RaiseReportRemoved(int removedReportIndex)
        {
            var removedEvent = new ItemRemovedEventArgs(removedReportIndex);
            ReportRemoved?.Invoke(this, removedEvent);
        }

        public event EventHandler<StringItemValueChangedEventArgs> ReportIdUpdated;
        private void RaiseReportIdUpdated(int updatedReportIndex, string id)
        {
            var updatedEvent = new StringItemValueChangedEventArgs(updatedReportIndex, id);
            ReportIdUpdated?.Invoke(this, updatedEvent);
        }

        public event EventHandler<StringItemValueChangedEventArgs> ReportTitleUpdated;
        private void RaiseReportTitleUpdated(int updatedReportIndex, string title)
        {
            var updatedEvent = new StringItemValueChangedEventArgs(updatedReportIndex, title);
            ReportTitleUpdated?.Invoke(this, updatedEvent);
        }

        public event EventHandler<ItemMovedEventArgs> ReportMoved;
        /// <summary>
        /// Both indexes are real positions: newIndex is the one the model returns after the move,
        /// never the -1 target used for Bottom.
        /// </summary>
        private void RaiseReportMoved(int oldIndex, int newIndex)
        {
            var movedEvent = new ItemMovedEventArgs(oldIndex, newIndex);
            ReportMoved?.Invoke(this, movedEvent);
        }
        #endregion

        public event EventHandler ConfigXmlChanged;
        internal void RaiseConfigXmlChanged()
        {
            ConfigXmlChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler SaveRequested;
        /// <summary>
        /// WriteConfigToXml raises this after loading, right before ConfigXmlChanged, and only when
        /// the serialized text really changed.
        /// </summary>
        internal void RaiseSaveRequested()
        {
            SaveRequested?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ConfigXmlReloaded;
        /// <summary>
        /// Raised at the end of ApplyConfigXml once the hub is loaded, after any load-time
        /// corrections requested by the caller.
        /// </summary>
        private void RaiseConfigXmlReloaded()
        {
            ConfigXmlReloaded?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<string> ConfigFixed;

        /// <summary>
        /// Public, so code outside the hub can hand a repaired configuration text to subscribers of
        /// ConfigFixed.
        /// </summary>
        public void RaiseConfigFixed(string fixedConfig)
        {
            ConfigFixed?.Invoke(this, fixedConfig);
        }

        public event EventHandler<EditorControlErrorEventArgs> ErrorOccurred;

        /// <summary>
        /// The exception overload below passes only exc.Message, which is why ParseConfigXml
        /// unwraps to the innermost exception before calling it.
        /// </summary>
        private void RaiseErrorOccurred(string excMessage)
        {
            ErrorOccurred?.Invoke(this, new EditorControlErrorEventArgs(excMessage));
        }

        private void RaiseErrorOccurred(Exception exc)
        {
            ErrorOccurred?.Invoke(this, new EditorControlErrorEventArgs(exc.Message));
        }

        public event EventHandler<ExternalContextChangedEventArgs> ExternalContextChanged;
        private void RaiseExternalContextChanged(ExternalContextChangedEventArgs changedEventArgs)
        {
            // A null argument is replaced by args with every flag false.
            ExternalContextChanged?.Invoke(this, changedEventArgs ??
                                                 new ExternalContextChangedEventArgs(false, false, false, false));
        }

        public event EventHandler<OpenHelpTopicRequestedEventArgs> OpenHelpTopicRequested;

        /// <summary>
        /// Raised after each successful rebuild of MatrixCollection; a rebuild skipped for a
        /// missing model or missing measurements raises nothing.
        /// </summary>
        public event EventHandler MatrixCollectionUpdated;
        private void RaiseMatrixCollectionUpdated()
        {
            MatrixCollectionUpdated?.Invoke(this, EventArgs.Empty);
        }

        #endregion events

        /// <summary>
        /// Order matters: the transform and its matrices are inserted first, then report content,
        /// then id correction for items after the insert position, and only then are the matrix
        /// lists rebuilt, the XML written and views notified, so handlers see a consistent model.
        /// </summary>
        public void AddTransform(ClassName className, int insertPosition)
        {
            // A new factory per call, so the current sample types, external context, supported
            // measurements and common settings shape the created transform.
            Transform transformToAdd = GetTransformFactory().Create(className);
            // The transform is inserted into the model's transform array first; its matrix
            // settings go in at the same position next, keeping both sequences aligned.
            TransformCollectionBuilder.Insert(transformToAdd, insertPosition);

            // The matrix settings are created for the new transform and materialized into an array
            // before being inserted.
            MatrixSettings[] newMatrices = GetMatrixSettingsFactory().Create(transformToAdd).ToArray();
            MatrixCollectionBuilder.Insert(newMatrices, insertPosition);

            // Only general curve fits are touched here: their Y axis title becomes the name of
            // their first input matrix, looked up in the model.
            InitializeTransformDefaultParameters(transformToAdd);

            // For transforms with report content this appends a transform content report whose id
            // is numbered by how many transforms of the same class now exist.
            InitializeReportTransformContent(insertPosition);

            // Corrections run with the transform already inserted; an insert at the end changes no
            // later ids, so CorrectMatrixIds and CorrectReportContent return early in that case.
            CorrectModel(className, insertPosition, true);

            // Rebuilt after the corrections so the raw, field, calculated, endpoint, XY and scan
            // lists and both default ids include the new outputs and corrected ids.
            InitializeInternalMatrixProperties();

            foreach (var matrix in transformToAdd.Matrices.Output)
            {
                RaiseMatrixAdded(matrix.Id, matrix.Name, insertPosition);
            }

            if (transformToAdd.HasReportContent())
            {
                // A transform with report content had a TransformContentReport appended in
                // InitializeReportTransformContent, so the last report item is the one just
                // created.
                RaiseReportAdded(Model.Report.Items.Last(), Model.Report.Items.Length - 1);
            }

            // Axis options come from the transform's first input matrix, looked up in
            // MatrixCollection as it stood before this insert; the collection is rebuilt only at
            // the end of this method.
            UpdateAxisOptions(insertPosition);

            // Serializing here, before TransformAdded, means that after loading SaveRequested and
            // ConfigXmlChanged reach subscribers ahead of the add event.
            WriteConfigToXml();

            RaiseTransformAdded(transformToAdd, insertPosition);

            // update MatrixCollection
            InitializeMatrixCollection();
        }

        /// <summary>
        /// A transform whose output is still referenced cannot be removed; the check runs before
        /// any change, so a refused removal leaves the model untouched.
        /// </summary>
        public void RemoveTransform(int removePosition)
        {
            if (Model.GetTransformDependentItem(removePosition) != null)
            {
                throw new InvalidOperationException("The transform could not be removed, its output is being in use.");
            }

            // The transform is captured before removal so its output ids and class name stay
            // readable after it has left the model.
            var transform = Model.Transforms.Transform[removePosition];

            // Both the transform and its output matrix settings are taken out of the model before
            // any event is raised.
            TransformCollectionBuilder.Remove(transform);
            MatrixCollectionBuilder.Remove(transform);

            foreach (var matrix in transform.Matrices.Output)
            {
                RaiseMatrixRemoved(matrix.Id);
            }

            // Removing a transform can leave transform content reports with no content items;
            // those reports are deleted and each removal is announced by its index at that moment.
            CleanupReportContent();

            // Corrections are skipped when the last transform was removed and the transform array
            // is gone.
            if (Model.Transforms?.Transform != null)
            {
                // The removed transform's class and former position drive the renumbering; after a
                // removal the transform that followed it now sits at removePosition.
                CorrectModel(transform.ClassName, removePosition, false);
            }

            // The matrix lists are rebuilt only after the corrections, so the default endpoint and
            // XY ids may switch to another matrix if the removed transform produced the first one.
            InitializeInternalMatrixProperties();

            WriteConfigToXml();

            RaiseTransformRemoved(removePosition);

            // update MatrixCollection
            InitializeMatrixCollection();
        }

        public void FillMissingSettingsInAllTransforms()
        {
            // A null model, missing transform array or empty array all return without work, and
            // nothing is written.
            if (Model?.Transforms?.Transform?.Any() != true)
            {
                return;
            }

            for (var i = 0; i < Model.Transforms.Transform.Length; i++)
            {
                FillMissingTransformSettings(i);
            }
        }

        /// <summary>
        /// Only GeneralCurveFit and WLFit transforms get missing settings filled; other classes
        /// fall through the switch unchanged. index must lie within the transform array, and a null
        /// entry is skipped.
        /// </summary>
        public void FillMissingTransformSettings(int index)
        {
            var transform = Model.Transforms.Transform[index];

            if (transform == null)
            {
                return;
            }

            switch (transform.ClassName)
            {
                case ClassName.GeneralCurveFit:
                case ClassName.WLFit:
                    // Settings of any other type are left alone, since the as-cast yields null for
                    // them.
                    var settings = transform.Settings.Item as CurveFitSettingsBase;
                    if (settings != null)
                    {
                        if (settings.BestFitSearch == null)
                        {
                            // The best fit search defaults are read from bfs.config.xml inside the
                            // assay data settings folder.
                            var filePath = Path.Combine(AssayData.SettingsFolderPath, "bfs.config.xml");

                            // Without a readable best fit search file the settings are left
                            // without one and the type fix below is skipped.
                            if (!File.Exists(filePath))
                            {
                                break;
                            }

                            var bestFitSearch = ModelSerializer.DeserializeFile<BestFitSearch>(filePath, true);

                            if (bestFitSearch == null)
                            {
                                break;
                            }

                            settings.BestFitSearch = bestFitSearch;

                            // The XML is written as soon as the settings gain a best fit search;
                            // the score method type set below is picked up by the next
                            // WriteConfigToXml.
                            WriteConfigToXml();
                        }

                        // Configurations without a score method type get one derived from the
                        // score method: a default custom method keeps its own name, any other
                        // becomes "Custom".
                        if (string.IsNullOrEmpty(settings.BestFitSearch.ScoreMethodType))
                        {
                            // An empty score method leaves the type empty as well. Example: a
                            // type-less search whose score method is recognized as a default
                            // custom method gets that same name as its type; any other name gets
                            // "Custom".
                            if (!string.IsNullOrEmpty(settings.BestFitSearch.ScoreMethod))
                            {
                                var isCustomScoreMethod = BestFitScoreMethods.GetIsDefaultCustomScoreMethod(settings.BestFitSearch.ScoreMethod);
                                settings.BestFitSearch.ScoreMethodType = isCustomScoreMethod ? settings.BestFitSearch.ScoreMethod : "Custom";
                            }
                        }
                    }
                    break;
            }
        }

        public void UpdateTransformInput(string id, int transformIndex, int inputIndex)
        {
            var transform = Model.Transforms.Transform[transformIndex];
            var input = transform.Matrices.Input[inputIndex];
            // The previous id is kept because the chain helper needs it after the input has
            // already been changed.
            var oldInputId = input.Id;

            input.Id = id;

            // Axis options are refreshed from the new input's definition; when the collection
            // holds exactly one matrix, that one is used whatever id was chosen.
            ExternalContext.UpdateAxisOptions(GetMatrixByIdOrFirst(id)?.GetDefinition(), transform, false);

            // The chain updates run after the input change: first the transforms that referenced
            // the old id, then the X axes, which are resolved through MatrixCollection.
            TransformChainHelper.UpdateInTransformsChain(Model, transformIndex, oldInputId);
            TransformChainHelper.UpdateXAxisInTransformChain(Model, MatrixCollection, transformIndex);

            RaiseTransformInputUpdated(transformIndex, id);

            WriteConfigToXml();
        }

        public void UpdateTransformOutput(string name, int transformIndex, int outputIndex)
        {
            var output = Model.Transforms.Transform[transformIndex].Matrices.Output[outputIndex];
            output.Name = name;

            // The collection is rebuilt before the matrix lists, so name lookups that go through
            // MatrixCollection already return the new name.
            InitializeMatrixCollection();
            InitializeInternalMatrixProperties();
            // Keyed by the unchanged output id, since only the name changed.
            RaiseMatrixNameUpdated(new Dictionary<string, string> { { output.Id, output.Name } });

            WriteConfigToXml();
        }

        public IReadOnlyList<IReadOnlyList<OutputMatrix>> GetRelevantMatrices(int transformIndex)
        {
            // Each group of relevant matrix ids becomes an array of OutputMatrix, with each name
            // resolved through GetMatrixName, giving one array per group in the order the
            // relevance helper returns.
            return TransformRelevance
                .GetRelevantMatricesForTransform(Model, transformIndex)
                .Select(x => x.Select(y => MatrixTransformAnalysisFactory.CreateMatrix(y, GetMatrixName(y))).ToArray()).ToArray();
        }

        internal string GetMatrixNameBase(string id)
        {
            // A null collection or unknown id gives null, which lets GetMatrixName fall back to
            // the model's own name lookup.
            if (!(MatrixCollection?.Contains(id) ?? false))
            {
                return null;
            }

            return MatrixCollection[id].Name;
        }

        /// <summary>
        /// A name held in MatrixCollection takes priority over the model's own name for the same
        /// id.
        /// </summary>
        public string GetMatrixName(string id)
        {
            return GetMatrixNameBase(id) ?? Model.GetMatrixName(id);
        }

        public IEnumerable<NormeRex.Data.MatrixTransform.TransformsInformation.Transform> GetRelevantTransforms(int transformPosition)
        {
            return TransformRelevance.GetRelevantTransformsForConfiguration(Model, transformPosition);
        }

        /// <summary>
        /// Both results are -1 when no transform outputs a matrix with that id. Example: outputs
        /// [A, B] on transform 0 and [C] on transform 1 give transformIndex 1 and matrixIndex 0 for
        /// C, and 0 and 1 for B.
        /// </summary>
        public void GetTransformMatrixIndexesCalculatedMatrix(string id, out int transformIndex, out int matrixIndex)
        {
            transformIndex = Model.Transforms.Transform.GetIndexOf(t => t.Matrices.Output.Any(o => o.Id == id));
            matrixIndex = transformIndex > -1
                ? Model.Transforms.Transform[transformIndex].Matrices.Output.GetIndexOf(o => o.Id == id)
                : -1;
        }

        public void UpdateAxisOptions(int transformIndex, bool labelOnly = false)
        {
            var transform = Model.Transforms.Transform[transformIndex];
            // Only the first input matters for axis options; a transform with no inputs makes
            // First throw.
            var inputMatrixId = transform.Matrices.Input.First().Id;

            // A lookup that finds nothing passes a null matrix definition on to the external
            // context.
            Matrix inputMatrix = GetMatrixByIdOrFirst(inputMatrixId)?.GetDefinition();

            ExternalContext.UpdateAxisOptions(inputMatrix, transform, labelOnly);
        }

        private void InitializeMtaModelCorrectors(MatrixTransformAnalysis mtaModel)
        {
            ReportContentCorrector = new ReportContentCorrector(mtaModel);
            TransformMatrixCorrector = new TransformMatrixCorrector(mtaModel);
            MatrixReportContentCorrector = new MatrixReportContentCorrector(mtaModel);
            TransformReportContentCorrector = new TransformReportContentCorrector(mtaModel);
            TransformOutputVariableCorrector = new TransformOutputVariableCorrector(mtaModel);
        }

        private void InitializeTransformListModifiers(MatrixTransformAnalysis mtaModel)
        {
            TransformCollectionBuilder = new TransformCollectionBuilder(mtaModel);
            MatrixCollectionBuilder = new MatrixCollectionBuilder(mtaModel);
        }

        private void InitializeMatrixCollection()
        {
            // The collection needs both the model and the supported measurements; until both are
            // set it is left as it was and no update event is raised.
            if (Model == null
                || SupportedMeasurements == null)
            {
                return;
            }

            // This is the analysis layer's builder, written out in full because the short name is
            // aliased above to the editor's own builder; it combines the measurements, the model
            // and the applied names.
            MatrixCollection =
                new NormeRex.Analysis.Matrices.MatrixCollectionBuilder(SupportedMeasurements,
                    Model, MatrixNames)
                .Build();

            RaiseMatrixCollectionUpdated();
        }

        private TransformFactory GetTransformFactory()
        {
            // Built per call so it always sees the sample types and measurements current at the
            // time of the edit.
            return new TransformFactory(_sampleTypes, ExternalContext, SupportedMeasurements, CommonSettings);
        }

        private MatrixSettingsFactory GetMatrixSettingsFactory()
        {
            return new MatrixSettingsFactory(_mtaModel);
        }

        /// <summary>
        /// Fixed order: matrix ids first, then per-class report content ids, then general report
        /// content and output variables, each corrector told whether a transform was added or
        /// removed at position.
        /// </summary>
        private void CorrectModel(ClassName className, int position, bool isTransformAdded)
        {
            CorrectMatrixIds(position);
            CorrectReportContent(position, className);
            ReportContentCorrector.Correct(position, isTransformAdded);
            TransformOutputVariableCorrector.Correct(position, isTransformAdded);
        }

        /// <summary>
        /// When the transform sits at the end there are no later transforms whose output ids need
        /// shifting.
        /// </summary>
        private void CorrectMatrixIds(int transformInsertPosition)
        {
            // The early return applies when position equals the transform count, as after removing
            // the last transform: with 4 transforms, removing index 3 leaves 3, so nothing after
            // it needs renumbering.
            if (transformInsertPosition == Model.Transforms.Transform.Length)
            {
                return;
            }

            // The corrector renumbers ids from this position onward and returns one old/new pair
            // for each id it changed.
            IReadOnlyList<MatrixIdChange> matrixIdChanges =
                TransformMatrixCorrector.Correct(transformInsertPosition);

            OutputMatrix[] outputMatrices = Model.Transforms.Transform
                .SelectMany(x => x.Matrices.Output).ToArray();

            var matricesNames = new Dictionary<string, string>();
            var matricesIdsChanges = new Dictionary<string, string>();
            // Changes are walked from last to first and keyed by old id; a duplicate old id would
            // throw from Dictionary.Add. Changes whose new id matches no output matrix are
            // ignored.
            for (int i = matrixIdChanges.Count - 1; i >= 0; i--)
            {
                // Each new id is looked up among all current outputs to fetch the matrix's present
                // name for the name event.
                var correctedMatrixId = matrixIdChanges[i];

                OutputMatrix matrix = outputMatrices.FirstOrDefault(x => x.Id.Equals(correctedMatrixId.NewId));
                if (matrix != null)
                {
                    matricesIdsChanges.Add(correctedMatrixId.OldId, matrix.Id);
                    matricesNames.Add(correctedMatrixId.OldId, matrix.Name);
                }
            }

            // Names go out before ids, and both are keyed by the old id so views can still locate
            // the entries they show.
            RaiseMatrixNameUpdated(matricesNames);
            RaiseMatrixIdUpdated(matricesIdsChanges);
        }

        private void CorrectReportContent(int fromIndex, ClassName className)
        {
            // Same early return as in CorrectMatrixIds, for the case where no transform follows
            // the changed position.
            if (fromIndex == Model.Transforms.Transform.Length)
            {
                return;
            }

            // Every transform from the changed position on is visited (the added one, or the one
            // after the removed one); with 5 transforms and fromIndex 1 it visits indexes 1 to 4.
            for (int i = fromIndex;
                i < Model.Transforms.Transform.Length;
                i++)
            {
                Transform transform = Model.Transforms.Transform[i];

                if (!transform.HasReportContent())
                {
                    continue;
                }

                // Only transforms of the same class as the added or removed one are renumbered,
                // since report content ids are numbered per class.
                if (transform.ClassName == className)
                {
                    TransformReportContentCorrector.Correct(i);
                }
            }
        }

        private void InitializeTransformDefaultParameters(Transform transform)
        {
            if (transform.ClassName == ClassName.GeneralCurveFit)
            {
                ((CurveFitSettingsBase)transform.Settings.Item).YAxisTitle =
                    Model.GetMatrixName(transform.Matrices.Input[0].Id);
            }
        }

        private void InitializeReportTransformContent(int insertPosition)
        {
            // ElementAtOrDefault gives null for a position past the end of the array, which skips
            // report creation.
            var transform = Model.Transforms.Transform.ElementAtOrDefault(insertPosition);

            if (transform == null || !transform.HasReportContent())
            {
                return;
            }

            // Correct the ReportContent ids if needed
            TransformReportContentCorrector.Correct(insertPosition);

            // Workout the correct number to use for the new TransformContentReportContent
            var transformCount = Model.Transforms.Transform.Count(t => t.ClassName == transform.ClassName);
            // transformCount includes the new transform, so with two general curve fits already
            // present the new one is the third and its id is generated from index 2.
            var transformReportId = TransformInformationHelper.GenerateReportTransformContentId(transform.ClassName, transformCount - 1);

            // Initialize the transform content report
            Model.AddReportItem<TransformContentReport>(AssayMode, IsMultiplex);
            // AddReportItem appends, so the last item right after that call is the report just
            // created.
            var lastReportContent = (TransformContentReport)Model.Report.Items.Last();
            lastReportContent.Id = transformReportId;
            // The new report gets one content item per report content entry of the transform, each
            // keyed by that entry's id.
            lastReportContent.Content = transform.ReportContent.Item.Select(item => MatrixTransformAnalysisFactory.CreateTransformContentItem(item.Id)).ToArray();
        }

        private void CleanupReportContent()
        {
            IEnumerable<TransformContentReport> transformContentReportItems = Model.GetTransformContentReportItems();

            foreach (var report in transformContentReportItems.Where(
                r => r.Content == null || !r.Content.Any()))
            {
                int removedReportIndex = Model.Report.Items.GetIndexOf(r => r == report);
                Model.RemoveReportAt(removedReportIndex);
                RaiseReportRemoved(removedReportIndex);
            }
        }

        /// <summary>
        /// Rebuilds the matrix lists from the current model and then writes the XML;
        /// ApplyMatrixNames and the load-time corrections use it.
        /// </summary>
        private void UpdateMatrixNames()
        {
            InitializeInternalMatrixProperties();
            WriteConfigToXml();
        }

        private void InitializeInternalMatrixProperties()
        {
            // Matrix lists are left as they were for invalid XML, so views keep the last valid
            // lists instead of lists built from a half-read model.
            if (!IsXmlValid)
            {
                return;
            }

            // FieldData is filled by InitFieldMatrices, and InitEndpointMatrices falls back to it,
            // so field initialization has to precede the endpoint step.
            InitRawMatrices();
            InitFieldMatrices();
            CalculatedMatrices = Model.GetCalcMatrices();
            
            InitEndpointMatrices();
            InitXYMatrices();
            InitScanMatrices();
        }

        private void InitRawMatrices()
        {
            // Every raw matrix except fields is reduced to its id and name.
            RawMatrices = Model.Raw
                .Where(m => m.Type != RawMatrixType.Field)
                .Select(Convert).ToList();
        }

        private void InitFieldMatrices()
        {
            FieldData = Model.Raw
                .Where(m => m.Type == RawMatrixType.Field).ToList();

            // Fields whose field type is neither numeric nor string stay in FieldData but appear
            // in neither of the two lists.
            NumericFields = FieldData
                .Where(m => m.FieldType == RawMatrixFieldType.Numeric)
                .Select(Convert)
                .ToList();

            StringFields = FieldData
                .Where(m => m.FieldType == RawMatrixFieldType.String)
                .Select(Convert)
                .ToList();
        }

        /// <summary>
        /// Copies only id and name; no other property of the raw matrix is carried over.
        /// </summary>
        private OutputMatrix Convert(RawMatrix m)
        {
            return new OutputMatrix
            {
                Id = m.Id,
                Name = m.Name
            };
        }

        private void InitEndpointMatrices()
        {
            // Example of the fallback below: no endpoint matrices and fields [string S, numeric
            // N1, numeric N2] give N1; no numeric field at all gives "Undefined".
            EndpointMatrices = Model.GetMatricesOfType(RawMatrixType.Endpoint);

            // The default endpoint matrix falls back to the first numeric field and then to the
            // literal "Undefined"; this id is used when new evaluations, conditions and reports
            // are created.
            DefaultEndpointMatrixId = EndpointMatrices.Count > 0
                ? EndpointMatrices[0].Id
                : FieldData.Any(x => x.FieldType == RawMatrixFieldType.Numeric)
                    ? FieldData.FirstOrDefault(x => x.FieldType == RawMatrixFieldType.Numeric)?.Id
                    : "Undefined";
        }

        private void InitXYMatrices()
        {
            XYMatrices = GetXYMatrices();
            // The first XY matrix becomes the default for new reports; an empty list yields
            // "Undefined".
            DefaultXYMatrixId = XYMatrices.Count > 0
                ? XYMatrices[0].Id
                : "Undefined";
        }

        private void InitScanMatrices()
        {
            ScanMatrices = Model.GetMatricesOfType(RawMatrixType.Scan);
        }

        #region EvaluationsEditor
        public void AddEvaluationTable()
        {
            // Without a model or a report section the call returns silently and no event is
            // raised.
            if (Model?.Report == null)
            {
                return;
            }

            int reportItemCount = GetReportItemCount();

            // New tables start out pointing at the default endpoint matrix.
            Model.AddEvaluationTable(DefaultEndpointMatrixId,
                AssayMode, IsMultiplex);

            // Adding a table may or may not append a report item, so the report count is compared
            // before and after to decide whether a ReportAdded event is due.
            if (GetReportItemCount() > reportItemCount)
            {
                RaiseReportAdded(Model.Report.Items.Last(), Model.Report.Items.Length - 1);
            }

            // The new table is reported as the last one, at index Length - 1.
            RaiseEvaluationTableAdded(Model.EvaluationTables.Last(), Model.EvaluationTables.Length - 1);
            WriteConfigToXml();
        }

        public void RemoveEvaluationTable(int index)
        {
            // The report index is looked up before removal because the table, whose id finds its
            // report, is gone afterwards; -1 is passed on if no report matched.
            int removedReportIndex = Model.Report.Items.GetIndexOf(
                r => Model.GetReportId(r) == Model.EvaluationTables[index].Id);

            // Here ReportRemoved goes out before EvaluationTableRemoved, while validation and
            // advice table removals raise the table event first.
            Model.RemoveEvaluationTableAt(index);

            RaiseReportRemoved(removedReportIndex);
            RaiseEvaluationTableRemoved(index);
            WriteConfigToXml();
       }

        public void AddEvaluation(int evaluationTableIndex)
        {
            // The new evaluation references the default endpoint matrix; RaiseEvaluationAdded then
            // reports the table's last evaluation as the added one.
            Model.EvaluationTables[evaluationTableIndex].AddEvaluation(DefaultEndpointMatrixId);

            RaiseEvaluationAdded(evaluationTableIndex);

            WriteConfigToXml();
        }

        public void RemoveEvaluation(int evaluationTableIndex, int removedEvaluationIndex)
        {
            var evaluationTable = Model.EvaluationTables[evaluationTableIndex];
            // The length is read before removal so the result can be compared afterwards.
            var count = Model.EvaluationTables[evaluationTableIndex].Evaluation.Length;

            evaluationTable.RemoveEvaluationAt(removedEvaluationIndex);
            // An unchanged count means the table refused the removal, so no event is raised and
            // nothing is written.
            if (evaluationTable.Evaluation.Length == count)
            {
                return;
            }

            RaiseEvaluationRemoved(evaluationTableIndex, removedEvaluationIndex);

            WriteConfigToXml();
        }

        public void MoveEvaluation(int evaluationTableIndex, int oldIndex, ListItemMoveDirection moveDirection)
        {
            // Example targets: from index 2, Up targets 1, Down targets 3, Top targets 0 and
            // Bottom targets -1; the model decides the real final index.
            int targetIndex = GetNewIndexToMove(oldIndex, moveDirection);
            var newIndex = Model.EvaluationTables[evaluationTableIndex].MoveEvaluation(oldIndex, targetIndex);

            // An unchanged index means the move was not possible, for example Up from the top, so
            // nothing is announced or written.
            if (newIndex == oldIndex)
            {
                return;
            }

            RaiseEvaluationMoved(evaluationTableIndex, oldIndex, newIndex);

            WriteConfigToXml();
        }

        public void UpdateEvaluationMatrix(string matrixId, int evaluationTableIndex, int evaluationIndex)
        {
            // Only the XML is written for a matrix change; no event is raised, so views keep what
            // they already show.
            Model.EvaluationTables[evaluationTableIndex].Evaluation[evaluationIndex].MatrixId = matrixId;

            WriteConfigToXml();
        }

        public void UpdateEvaluationDescription(string description, int evaluationTableIndex, int evaluationIndex)
        {
            //update model
            Model.EvaluationTables[evaluationTableIndex]
                .Evaluation[evaluationIndex].Description = description;
            
            //raise update event
            RaiseEvaluationDescriptionChanged(evaluationTableIndex, evaluationIndex, description);

            WriteConfigToXml();
        }

        /// <summary>
        /// Compares one evaluation's description between the previous and current model after an
        /// external edit and raises the change event only if it differs. Any index out of range in
        /// either model ends the check, and the XML is not written here.
        /// </summary>
        public void ValidateEvaluationUpdated(MatrixTransformAnalysis oldModel, int tableIndex, int evalIndex)
        {
            if (tableIndex < 0
                || evalIndex < 0)
            {
                return;
            }

            if (Model.EvaluationTables == null
                || Model.EvaluationTables.Length <= tableIndex
                || Model.EvaluationTables[tableIndex].Evaluation.Length <= evalIndex)
            {
                return;
            }

            if (oldModel.EvaluationTables == null
                || oldModel.EvaluationTables.Length <= tableIndex
                || oldModel.EvaluationTables[tableIndex].Evaluation.Length <= evalIndex)
            {
                return;
            }

            var desc = Model.EvaluationTables[tableIndex].Evaluation[evalIndex].Description;
            var oldDesc = oldModel.EvaluationTables[tableIndex].Evaluation[evalIndex].Description;

            // string.Equals compares ordinally, and two null descriptions count as equal, so
            // clearing an already empty description raises nothing.
            if (!string.Equals(desc, oldDesc))
            {
                RaiseEvaluationDescriptionChanged(tableIndex, evalIndex, desc);
            }
        }

        #endregion EvaluationsEditor

        #region ValidationsEditor
        /// <summary>
        /// Same flow as AddEvaluationTable: nothing happens without a report section, and
        /// ReportAdded is raised only if a report item was appended.
        /// </summary>
        public void AddValidationTable()
        {
            if (Model?.Report == null)
            {
                return;
            }

            int reportItemCount = GetReportItemCount();

            Model.AddValidationTable(DefaultEndpointMatrixId,
                AssayMode, IsMultiplex);

            if (GetReportItemCount() > reportItemCount)
            {
                RaiseReportAdded(Model.Report.Items.Last(), Model.Report.Items.Length - 1);
            }

            RaiseValidationTableAdded(Model.ValidationTables.Last(), Model.ValidationTables.Length - 1);
            WriteConfigToXml();
        }

        public void RemoveValidationTable(int index)
        {
            // The report is located before removal because the table's id, which identifies its
            // report, is gone afterwards; -1 is passed on if no report matched.
            int removedReportIndex = Model.Report.Items.GetIndexOf(
                r => Model.GetReportId(r) == Model.ValidationTables[index].Id);

            Model.RemoveValidationTableAt(index);

            RaiseValidationTableRemoved(index);
            RaiseReportRemoved(removedReportIndex);

            WriteConfigToXml();
        }

        public void AddCondition(int validationTableIndex)
        {
            // The new condition references the default endpoint matrix, and RaiseConditionAdded
            // reports the table's last condition.
            Model.ValidationTables[validationTableIndex].AddCondition(DefaultEndpointMatrixId);
            RaiseConditionAdded(validationTableIndex);

            WriteConfigToXml();
        }

        public void RemoveCondition(int validationTableIndex, int removedConditionIndex)
        {
            var validationTable = Model.ValidationTables[validationTableIndex];
            // The count before removal tells whether the table accepted it; an unchanged count
            // ends the call without an event or a write.
            var count = Model.ValidationTables[validationTableIndex].Condition.Length;

            validationTable.RemoveConditionAt(removedConditionIndex);
            if (validationTable.Condition.Length == count)
            {
                return;
            }

            RaiseConditionRemoved(validationTableIndex, removedConditionIndex);

            WriteConfigToXml();
        }

        public void MoveCondition(int validationTableIndex, int oldIndex, ListItemMoveDirection moveDirection)
        {
            int targetIndex = GetNewIndexToMove(oldIndex, moveDirection);
            // An unchanged index means the move was not possible, so nothing is announced or
            // written.
            int newIndex = Model.ValidationTables[validationTableIndex].MoveCondition(oldIndex, targetIndex);

            if (newIndex == oldIndex)
            {
                return;
            }

            RaiseConditionMoved(validationTableIndex, oldIndex, newIndex);

            WriteConfigToXml();
        }

        public void UpdateConditionMatrix(string matrixId, int validationTableIndex, int conditionIndex)
        {
            // Like evaluations, a condition's matrix change writes the XML without raising any
            // event.
            Model.ValidationTables[validationTableIndex].Condition[conditionIndex].MatrixId = matrixId;

            WriteConfigToXml();
        }

        public void UpdateConditionDescription(string description, int validationTableIndex, int conditionIndex)
        {
            //update model
            Model.ValidationTables[validationTableIndex]
                .Condition[conditionIndex].Description = description;
            
            //raise update event
            RaiseConditionDescriptionChanged(validationTableIndex, conditionIndex, description);

            WriteConfigToXml();
        }

        /// <summary>
        /// Mirrors ValidateEvaluationUpdated for validation conditions: both models must contain
        /// the table and the condition, otherwise nothing is raised.
        /// </summary>
        public void ValidateValidationUpdated(MatrixTransformAnalysis oldModel, int tableIndex, int condIndex)
        {
            if (tableIndex < 0
                || condIndex < 0)
            {
                return;
            }

            if (Model.ValidationTables == null
                || Model.ValidationTables.Length <= tableIndex
                || Model.ValidationTables[tableIndex].Condition.Length <= condIndex)
            {
                return;
            }

            if (oldModel.ValidationTables == null
                || oldModel.ValidationTables.Length <= tableIndex
                || oldModel.ValidationTables[tableIndex].Condition.Length <= condIndex)
            {
                return;
            }

            var desc = Model.ValidationTables[tableIndex].Condition[condIndex].Description;
            var oldDesc = oldModel.ValidationTables[tableIndex].Condition[condIndex].Description;

            if (!string.Equals(desc, oldDesc))
            {
                RaiseConditionDescriptionChanged(tableIndex, condIndex, desc);
            }
        }

        #endregion ValidationsEditor

        #region AdvicesEditor
        public void AddAdviceTable()
        {
            if (Model?.Report == null)
            {
                return;
            }

            int reportItemCount = GetReportItemCount();

            // Same flow as the other table kinds: the report count before and after decides
            // whether ReportAdded is raised.
            Model.AddAdviceTable(DefaultEndpointMatrixId, AssayMode, IsMultiplex);

            if (GetReportItemCount() > reportItemCount)
            {
                RaiseReportAdded(Model.Report.Items.Last(), Model.Report.Items.Length - 1);
            }

            RaiseAdviceTableAdded(Model.AdviceTables.Last(), Model.AdviceTables.Length - 1);

            WriteConfigToXml();
        }

        private int GetReportItemCount()
        {
            // A missing report or item array counts as zero items.
            return Model.Report?.Items?.Length ?? 0;
        }

        public void RemoveAdviceTable(int index)
        {
            // Looked up before removal for the same reason as in RemoveEvaluationTable; an
            // unmatched report yields -1.
            int removedReportIndex = Model.Report.Items.GetIndexOf(
                r => Model.GetReportId(r) == Model.AdviceTables[index].Id);

            Model.RemoveAdviceTableAt(index);
            RaiseAdviceTableRemoved(index);
            RaiseReportRemoved(removedReportIndex);

            WriteConfigToXml();
        }

        public void MoveAdviceTableCondition(int index, int oldIndex, ListItemMoveDirection moveDirection)
        {
            int targetIndex = GetNewIndexToMove(oldIndex, moveDirection);
            // Unlike MoveAdviceCondition, this raises the moved event and writes the XML even when
            // the index did not change.
            int newIndex = Model.AdviceTables[index].MoveAdviceCondition(oldIndex, targetIndex);

            RaiseAdviceConditionMoved(index, oldIndex, newIndex);

            WriteConfigToXml();
        }

        public void AddAdviceCondition(int adviceTableIndex)
        {
            Model.AdviceTables[adviceTableIndex].AddAdviceCondition(DefaultEndpointMatrixId);
            RaiseAdviceConditionAdded(adviceTableIndex);

            WriteConfigToXml();
        }

        public void RemoveAdviceCondition(int tableIndex, int removedConditionIndex)
        {
            var adviceTable = Model.AdviceTables[tableIndex];
            // Removal is detected by comparing the condition count before and after, as for
            // evaluations and validation conditions.
            var count = Model.AdviceTables[tableIndex].Condition.Length;

            adviceTable.RemoveAdviceConditionAt(removedConditionIndex);
            if (adviceTable.Condition.Length == count)
            {
                return;
            }

            RaiseAdviceConditionRemoved(tableIndex, removedConditionIndex);

            WriteConfigToXml();
        }

        public void MoveAdviceCondition(int validationTableIndex, int oldIndex, ListItemMoveDirection moveDirection)
        {
            int targetIndex = GetNewIndexToMove(oldIndex, moveDirection);
            // The returned index is the position the model actually used; an unchanged index stops
            // the call.
            int newIndex = Model.AdviceTables[validationTableIndex].MoveAdviceCondition(oldIndex, targetIndex);

            if (newIndex == oldIndex)
            {
                return;
            }

            RaiseAdviceConditionMoved(validationTableIndex, oldIndex, newIndex);

            WriteConfigToXml();
        }

        public void CheckAdviceConditionDescriptionUpdated(MatrixTransformAnalysis oldModel, int tableIndex, int condIndex)
        {
            // Each index is checked in the current and the previous model, so a table or condition
            // that exists in only one of them is skipped without an event.
            if (!ValidateCollectionIndex(Model?.AdviceTables, tableIndex)
                || !ValidateCollectionIndex(oldModel?.AdviceTables, tableIndex)
                || !ValidateCollectionIndex(Model.AdviceTables[tableIndex]?.Condition, condIndex)
                || !ValidateCollectionIndex(oldModel.AdviceTables[tableIndex]?.Condition, condIndex))
            {
                return;
            }

            var desc = Model.AdviceTables[tableIndex].Condition[condIndex].Description;
            var oldDesc = oldModel.AdviceTables[tableIndex].Condition[condIndex].Description;

            if (!string.Equals(desc, oldDesc))
            {
                RaiseAdviceConditionDescriptionChanged(tableIndex, condIndex, desc);
            }
        }

        public void UpdateAdviceConditionDescription(string description, int adviceTableIndex, int conditionIndex)
        {
            // Out-of-range indexes return without changing anything or writing XML, since each
            // check fails before Condition is indexed.
            if (!ValidateCollectionIndex(Model?.AdviceTables, adviceTableIndex)
                || !ValidateCollectionIndex(Model.AdviceTables[adviceTableIndex]?.Condition, conditionIndex))
            {
                return;
            }

            Model.AdviceTables[adviceTableIndex]
                .Condition[conditionIndex].Description = description;

            RaiseAdviceConditionDescriptionChanged(adviceTableIndex, conditionIndex, description);

            WriteConfigToXml();
        }
        #endregion AdvicesEditor

        #region ReportEditor
        /// <summary>
        /// A singleton report type that is already present is skipped silently, with no event and
        /// no write.
        /// </summary>
        public void AddReport<T>() where T : ReportItemBase, new()
        {
            if (!CanAddReport<T>())
            {
                return;
            }

            // Both default matrix ids are passed so the new report can start out referencing
            // existing matrices.
            Model.AddReportItem<T>(AssayMode, IsMultiplex, DefaultEndpointMatrixId, DefaultXYMatrixId);
            RaiseReportAdded(Model.Report.Items.Last(), Model.Report.Items.Length - 1);

            WriteConfigToXml();
        }

        public void RemoveReport(int index)
        {
            // Writes the XML before raising ReportRemoved, the reverse of the order most edits
            // here use.
            Model.RemoveReportAt(index);
            WriteConfigToXml();
            RaiseReportRemoved(index);
        }

        public void RemoveReport<T>()
        {
            if (!ContainsReport<T>())
            {
                return;
            }

            // Removal goes by index, one item at a time, through RemoveReport, which writes the
            // XML and raises ReportRemoved for each.
            global::NormeRex.Data.Helpers.EnumerableExtensions.IndexesWhere(Model.Report.Items, x => x is T).ForEach(RemoveReport);
        }

        public void MoveReport(int oldIndex, ListItemMoveDirection moveDirection)
        {
            var targetIndex = GetNewIndexToMove(oldIndex, moveDirection);
            var newIndex = Model.MoveReport(oldIndex, targetIndex);
            RaiseReportMoved(oldIndex, newIndex);

            WriteConfigToXml();
        }

        /// <summary>
        /// OfType also matches subclasses of T, so a derived report type counts as present.
        /// </summary>
        public bool ContainsReport<T>()
        {
            return Model.Report.Items.OfType<T>().Any();
        }

        public string GetReportId(ReportItemBase reportItem)
        {
            return Model.GetReportId(reportItem);
        }

        /// <summary>
        /// index must be within Report.Items; the report's id is resolved through the model and
        /// then matched against table ids.
        /// </summary>
        public object GetReportDependentItem(int index)
        {
            ReportItemBase reportItem = Model.Report.Items[index];
            string reportId = Model.GetReportId(reportItem);

            var evaluationTable = Model.EvaluationTables?.FirstOrDefault(t => t.Id == reportId);

            // The first table whose id matches the report wins, checked in the order evaluation,
            // advice, validation; null means no table depends on the report.
            return (object)evaluationTable
                ?? Model.AdviceTables?.FirstOrDefault(t => t.Id == reportId)
                ?? (object)Model.ValidationTables?.FirstOrDefault(t => t.Id == reportId);
        }

        private bool CanAddReport<T>()
        {
            // Types listed in SingletonReportTypes may appear only once; any other report type can
            // be added repeatedly.
            return IsSingleton<T>() ? ContainsReport<T>() == false : true;
        }

        private bool IsSingleton<T>()
        {
            // An exact type match: a subclass of a singleton type is not itself treated as a
            // singleton.
            return SingletonReportTypes.Contains(typeof(T));
        }

        private void UpdateTransformContentIds()
        {
            // Gives every transform content report that has no id a fresh one, raising
            // ReportIdUpdated for each, and then writes the XML once.
            List<TransformContentReport> transformContentItems = Model.GetTransformContentReportItems()?.ToList();
            if (transformContentItems == null || transformContentItems.Count == 0)
            {
                return;
            }

            foreach (TransformContentReport item in transformContentItems)
            {
                // occupiedIds is rebuilt for each item that lacks an id, so ids assigned earlier
                // in the loop already count as taken.
                if (string.IsNullOrEmpty(item.Id))
                {
                    // Note: It is possible that there are more TransformContentReport items without Ids
                    // If so, each Id should be different
                    var occupiedIds = transformContentItems.Select(tc => tc.Id).ToList();

                    // Set a new, correct id
                    item.Id = TransformInformationHelper.GenerateReportId<TransformContentReport>(occupiedIds);

                    // Raise event for the update
                    var index = Model.Report.Items.GetIndexOf(i => i == item);
                    RaiseReportIdUpdated(index, item.Id);
                }
            }

            // Called even when no id was missing; WriteConfigToXml does nothing if the serialized
            // text is unchanged.
            WriteConfigToXml();
        }
        #endregion ReportEditor

        #region XmlRelatedMethods

        public void ParseConfigXml(string configXml)
        {
            try
            {
                // The invalid-configuration notification is cleared on every parse, so a previous
                // warning never outlives a configuration that now validates.
                RemoveNotValidMtaConfigSaam();

                // Validation can rewrite configXml by reference (reformatting it through a
                // serialize round trip), so ConfigXml is assigned only after this call and holds
                // the normalized text even when it is invalid.
                IsXmlValid = ValidateConfigXml(new ValidationSettings(true), ref configXml, out var errorMessage);

                // After a failed validation Model is not replaced, so the editor keeps working on
                // the last valid model while ConfigXml holds the rejected text.
                ConfigXml = configXml;

                if (!IsXmlValid)
                {
                    DisplayNotValidMtaConfigSaam(errorMessage);
                    RaiseErrorOccurred(errorMessage);
                    return;
                }

                // The validated text is deserialized again; any failure here goes to the catch and
                // leaves the previous Model in place.
                MatrixTransformAnalysis model = ModelSerializer.DeserializeString<MatrixTransformAnalysis>(configXml);

                // Each report item is corrected by a corrector chosen for its type before the
                // model becomes current.
                CorrectReportItems(model);

                // The model setter rebuilds the correctors, the list builders and the matrix
                // collection, so ConfigXml is set first and the model is swapped only after
                // deserialization and report correction have both succeeded.
                ConfigXml = configXml;
                // Going through the setter, not the field, is what re-creates the correctors and
                // builders for this model instance.
                Model = model;

                // IsXmlValid is true at this point, so the matrix lists and default ids are
                // rebuilt for the new model.
                InitializeInternalMatrixProperties();
            }
            catch (Exception e)
            {
                Logger.Error("MTA Editor configuration could not be deserialized.", e);
                // Only the innermost exception message is reported to views, because
                // deserialization failures tend to wrap the useful message several levels deep;
                // the full chain still goes to the log.
                while (e.InnerException != null)
                {
                    e = e.InnerException;
                }

                // Only the message reaches views; the exception object itself is not passed on.
                RaiseErrorOccurred(e);
            }
        }

        private void CorrectReportItems(MatrixTransformAnalysis mta)
        {
            // A null model, report or item array is tolerated, and nothing is corrected then.
            mta?.Report?.Items?.ForEach(reportItem =>
                    ReportItemCorrectorFactory.Create(reportItem).Correct(reportItem));
        }

        private void DisplayNotValidMtaConfigSaam(string errorMessage)
        {
            string message =
                "The protocol contains an invalid configuration:" + Environment.NewLine + Environment.NewLine +
                errorMessage + Environment.NewLine + Environment.NewLine +
                "Please review and update XML and Apply changes to continue.";

            // Shown as a warning under a known notification key, which is what lets
            // RemoveNotValidMtaConfigSaam clear it at the start of the next parse.
            SaamProvider.Display(KnownNotifications.NotValidMtaConfig, SaamMessageType.Warning, false, false, message);
        }

        private void RemoveNotValidMtaConfigSaam()
        {
            SaamProvider.Remove(KnownNotifications.NotValidMtaConfig);
        }

        /// <summary>
        /// Called after an external edit of a matrix: applies multi-selection copies, re-serializes
        /// the model into ConfigXml and raises MatrixNameUpdated when the last selected matrix's
        /// name changed.
        /// </summary>
        public void ValidateMatrixUpdated(MatrixTransformAnalysis oldModel,
            int lastSelectedMatrixIndex,
            int[] selectedMatrixIndexes,
            XDocument bindingsDocument)
        {
            // The upper bound allows lastSelectedMatrixIndex equal to Model.Matrices.Length; the
            // index is then applied to oldModel.Matrices.
            if (lastSelectedMatrixIndex < 0
                || lastSelectedMatrixIndex > Model.Matrices.Length
                || oldModel == null)
            {
                return;
            }

            // The matrix is identified by its id in the old model, and its new name is looked up
            // by that same id in the current model.
            var oldMatrixId = oldModel.Matrices[lastSelectedMatrixIndex].Id;
            var oldName = oldModel.GetMatrixName(oldMatrixId);

            if (selectedMatrixIndexes != null)
            {
                if (selectedMatrixIndexes.Length > 1)
                {
                    // Multi-selection edits copy the content of the last selected item onto the
                    // other selected items; the result is stored so callers know whether several
                    // items changed.
                    IsMultipleItemsUpdated = TryCopyItemContent(oldModel.Matrices, Model.Matrices, lastSelectedMatrixIndex,
                        selectedMatrixIndexes, bindingsDocument);
                }
            }

            // ConfigXml is set directly here, so no SaveRequested or ConfigXmlChanged is raised
            // for this edit.
            ConfigXml = ModelSerializer.SerializeToString(Model);

            // The matrix collection is rebuilt only when the name changed; the dictionary then
            // holds that single old-id-to-new-name pair.
            var matrixNamesChanged = new Dictionary<string, string>();
            var newName = Model.GetMatrixName(oldMatrixId);
            if (!string.Equals(oldName, newName))
            {
                InitializeMatrixCollection();
                matrixNamesChanged.Add(oldMatrixId, newName);
            }

            // Always called; with no name change the dictionary is empty and no event is raised.
            RaiseMatrixNameUpdated(matrixNamesChanged);
        }

        /// <summary>
        /// Report counterpart of ValidateMatrixUpdated: copies multi-selection content, announces
        /// id and title changes of the last selected report, then caches the serialized model
        /// without raising SaveRequested.
        /// </summary>
        public void ValidateReportUpdated(MatrixTransformAnalysis oldModel,
            int lastSelectedReportIndex, int[] selectedReportIndexes,
            XDocument bindingsDocument)
        {
            if (oldModel == null
                || lastSelectedReportIndex < 0
                || lastSelectedReportIndex >= oldModel.Report.Items.Length)
            {
                return;
            }

            // Copying happens before the comparisons, so the id and title checks see the model
            // after the copy.
            CopyItemContent(oldModel, lastSelectedReportIndex, selectedReportIndexes, bindingsDocument);

            ReportItemBase oldReportItem = oldModel.Report.Items[lastSelectedReportIndex];
            ReportItemBase newReportItem = Model.Report.Items[lastSelectedReportIndex];

            RaiseReportIdsChangedIfShould(lastSelectedReportIndex, oldReportItem, newReportItem);

            RaiseReportTitlesChangedIfShould(lastSelectedReportIndex, oldReportItem, newReportItem);

            // ConfigXml is set after the id corrections below it have run, so the cached text
            // includes renamed tables and moved content references.
            ConfigXml = ModelSerializer.SerializeToString(Model);
        }

        private void RaiseReportIdsChangedIfShould(int lastSelectedReportIndex, ReportItemBase oldReportItem, ReportItemBase newReportItem)
        {
            var oldId = oldReportItem.Id;
            var newId = newReportItem.Id;
            if (!string.Equals(oldId, newId))
            {
                // The report's own id event goes out before the matching table event.
                RaiseReportIdUpdated(lastSelectedReportIndex, newId);

                if (oldReportItem is EvaluationsTableReport)
                {
                    // The matching table is renamed along with its report so the report and the
                    // table keep the same id.
                    var evaluationTableIndex = GetUpdatedTableIndex(Model.EvaluationTables, oldId, newId);
                    if (evaluationTableIndex > -1)
                    {
                        RaiseEvaluationTableUpdated(evaluationTableIndex, newId);
                    }
                }
                else if (oldReportItem is ValidationsTableReport)
                {
                    var validationTableIndex = GetUpdatedTableIndex(Model.ValidationTables, oldId, newId);
                    if (validationTableIndex > -1)
                    {
                        RaiseValidationTableUpdated(validationTableIndex, newId);
                    }
                }
                else if (oldReportItem is AdviceTableReport)
                {
                    var adviceTableIndex = GetUpdatedTableIndex(Model.AdviceTables, oldId, newId);
                    if (adviceTableIndex > -1)
                    {
                        RaiseAdviceTableUpdated(adviceTableIndex, newId);
                    }
                }

                // Matrix report contents that reference the old report id are moved to the new id
                // after the matching table has been renamed.
                MatrixReportContentCorrector.Correct(oldReportItem, oldId, newId);
            }
        }

        private void RaiseReportTitlesChangedIfShould(int lastSelectedReportIndex, ReportItemBase oldReportItem, ReportItemBase newReportItem)
        {
            var oldTitle = oldReportItem.Title;
            var newTitle = newReportItem.Title;
            if (!string.Equals(oldTitle, newTitle))
            {
                // Only the last selected report is compared; other selected reports changed by the
                // copy raise no title events.
                RaiseReportTitleUpdated(lastSelectedReportIndex, newTitle);
            }
        }

        private void CopyItemContent(MatrixTransformAnalysis oldModel, int lastSelectedReportIndex, int[] selectedReportIndexes, XDocument bindingsDocument)
        {
            if (selectedReportIndexes != null)
            {
                if (selectedReportIndexes.Length > 1)
                {
                    // The report arrays are passed as object arrays through array covariance,
                    // which satisfies the class and new() constraints of TryCopyItemContent.
                    IsMultipleItemsUpdated = TryCopyItemContent<object>(oldModel.Report.Items, Model.Report.Items, lastSelectedReportIndex,
                        selectedReportIndexes, bindingsDocument);
                }
            }
        }

        private bool TryCopyItemContent<T>(T[] oldModelItems, T[] newModelItems,
            int lastSelectedItemIndex, int[] selectedItemIndexes,
            XDocument bindingsDocument)
            where T : class, new()
        {
            try
            {
                // The helper's result becomes IsMultipleItemsUpdated at both call sites.
                return MultipleSelectionMatrixHelper.CopyItemContent(oldModelItems, newModelItems,
                    lastSelectedItemIndex, selectedItemIndexes, bindingsDocument);
            }
            catch (Exception ex)
            {
                Logger.Debug("An internal error occurred.", ex);
                // Copy failures are logged and shown to the user and reported as false instead of
                // being rethrown, so the single-item edit still goes through.
                var returnValue =
                    NotificationService.Show("An internal error occurred. See the application log for more details.",
                        "NormeRex", NotificationType.Error);
                return false;
            }
        }

        /// <summary>
        /// Finds the first table whose Id equals oldId, gives it newId and returns its index; a
        /// null array or no match returns -1 and renames nothing.
        /// </summary>
        private int GetUpdatedTableIndex<T>(T[] tables, string oldId, string newId)
        {
            if (tables == null)
            {
                return -1;
            }

            // The dynamic binder reads and writes Id at run time, so T needs a settable Id
            // property; otherwise a binder exception is thrown.
            int tableIndex = tables.GetIndexOf(t =>
            {
                dynamic table = t;
                return table.Id == oldId;
            });

            if (tableIndex > -1)
            {
                dynamic table = tables[tableIndex];
                // Only the first matching table is renamed, even if several share the old id.
                table.Id = newId;
            }

            return tableIndex;
        }

        /// <summary>
        /// A null list keeps the names applied before, while still rebuilding the collection and
        /// matrix lists.
        /// </summary>
        public void ApplyMatrixNames(IEnumerable<string> matrixNames)
        {
            if (matrixNames != null)
            {
                MatrixNames = new List<string>(matrixNames);
            }

            InitializeMatrixCollection();
            // UpdateMatrixNames rebuilds the matrix lists and writes the XML, so applied names
            // reach ConfigXml after loading.
            UpdateMatrixNames();
        }

        /// <summary>
        /// The first call (while not yet loaded) only seeds sample types and supported measurements
        /// if they are still missing and returns without raising a reload; later calls raise
        /// ConfigXmlReloaded and, when isConfigXmlChanged is true, also run the load-time
        /// corrections.
        /// </summary>
        public void ApplyConfigXml(string configXml, bool isConfigXmlChanged = false)
        {
            // Parsing runs on every call; an invalid or failing parse leaves the previous Model in
            // place for the steps below.
            ParseConfigXml(configXml);

            if (!_isLoaded)
            {
                if (_sampleTypes == null)
                {
                    // Sample types come from the external context, so a context must already be
                    // applied before the first load.
                    UpdateSampleTypes();
                }

                if (SupportedMeasurements == null)
                {
                    // Supported measurements fall back to the raw matrices of the freshly parsed
                    // model; this assumes parsing produced a model, otherwise Model is null here.
                    SupportedMeasurements = new SupportedMeasurements(Model.GetRawMatrices(), 0, 0);
                }
            }

            // The collection is rebuilt on every call, including the first, and once the model and
            // measurements are set this raises MatrixCollectionUpdated.
            InitializeMatrixCollection();

            if (!_isLoaded)
            {
                return;
            }

            // The flag is updated on each loaded call, so a later call without the argument turns
            // it off again.
            AllowRaiseConfigXmlChanged = isConfigXmlChanged;
            if (AllowRaiseConfigXmlChanged)
            {
                CorrectLoadedConfigXml();
            }

            RaiseConfigXmlReloaded();
        }

        public bool ValidateConfigXml(ValidationSettings settings, ref string configXml, out string errorMessage)
        {
            // Short-circuit order matters: the script comparison runs only for a schema-valid
            // string and only when scripts may not be modified, and it overwrites errorMessage
            // with the permission message when it fails.
            var valid =
                MatrixTransformAnalysisValidator.ValidateString(ref configXml, out errorMessage) &&
                (settings.CanModifyScripts || GetAreScriptItemsEqual(configXml, out errorMessage));

            // On success configXml is replaced by its reformatted serialization; on failure it
            // keeps whatever the validator left in it.
            if (valid)
            {
                configXml = Reformat(configXml);
            }

            return valid;
        }

        private static string Reformat(string configXml)
        {
            // A deserialize-serialize round trip, which puts the text in the same form
            // WriteConfigToXml produces, so later comparisons with ConfigXml match equivalent
            // configurations.
            return ModelSerializer.SerializeToString(ModelSerializer.DeserializeString<MatrixTransformAnalysis>(configXml));
        }

        private bool GetAreScriptItemsEqual(string configXml, out string errorMessage)
        {
            // The permission message is assigned up front so every early false return carries it.
            errorMessage = ScriptEditSecurityMessage;

            // With no previous configuration (first load) or identical text there is nothing to
            // compare, so any script content is accepted.
            if (string.IsNullOrEmpty(ConfigXml) || string.Equals(configXml, ConfigXml))
            {
                errorMessage = null;
                return true;
            }

            // Script reports are compared pairwise in document order, so reordering scripts counts
            // as an edit just like adding, removing or changing one.
            ScriptReport[] oldScriptReportItems = Reports?.ToArray().OfType<ScriptReport>().ToArray()
                                                  ?? new ScriptReport[0];

            // The incoming text is deserialized here to list its script reports in document order.
            ScriptReport[] newScriptReportItems = ModelSerializer
                .DeserializeString<MatrixTransformAnalysis>(configXml).Report.Items.OfType<ScriptReport>().ToArray();

            if (oldScriptReportItems.Length != newScriptReportItems.Length)
            {
                return false;
            }

            for (int i = 0; i < oldScriptReportItems.Length; i++)
            {
                // Equality is whatever ScriptReport.Equals defines for each pair at the same
                // position.
                if (!oldScriptReportItems[i].Equals(newScriptReportItems[i]))
                {
                    return false;
                }
            }

            errorMessage = null;
            return true;
        }

        public void CorrectLoadedConfigXml(string loadedConfigXml)
        {
            // The corrections may rewrite ConfigXml through WriteConfigToXml; comparing with the
            // text the caller loaded tells whether the stored configuration now differs and must
            // be reported.
            CorrectLoadedConfigXml();
            // ConfigXmlChanged is raised in addition to any events WriteConfigToXml already raised
            // during the corrections.
            if (!string.Equals(loadedConfigXml, ConfigXml))
            {
                RaiseConfigXmlChanged();
            }
        }

        private void CorrectLoadedConfigXml()
        {
            // Corrections need a model, but the loaded flag below is set either way.
            if (Model != null)
            {
                UpdateMatrixNames();
                UpdateTransformContentIds();
            }

            // Marking the hub loaded here is what lets WriteConfigToXml start raising
            // SaveRequested and ConfigXmlChanged.
            _isLoaded = true;
        }

        public void WriteConfigToXml()
        {
            // A null model serializes to null, so ConfigXml is cleared the first time this runs
            // without a model.
            var newConfigXml = Model == null ? 
                null : ModelSerializer.SerializeToString(Model);
            
            // Serializing and comparing with the cached text makes this a no-op for unchanged
            // models, so callers can invoke it after every edit without raising spurious save or
            // change events.
            if (string.Equals(newConfigXml, ConfigXml))
            {
                // An unchanged text returns before any event, which is what lets callers call this
                // after every edit.
                return;
            }

            ConfigXml = newConfigXml;

            // Before the first load finishes, the cache is kept current but no save or change is
            // signalled, so startup corrections are not reported as user edits.
            if (!_isLoaded) { return; }

            // Request the save when the model has changed
            RaiseSaveRequested();

            RaiseConfigXmlChanged();
        }

        #endregion XmlRelatedMethods

        public void ApplyExternalContext(IExternalContext externalContext)
        {
            // The handler is detached from the previous context before the swap, so a replaced
            // context cannot keep triggering updates.
            if (ExternalContext != null)
            {
                ExternalContext.PropertyChanged -= ExternalContextOnPropertyChanged;
            }

            // The new context may be null; then no handler is attached, but the full update below
            // still runs.
            ExternalContext = externalContext;

            if (ExternalContext != null)
            {
                ExternalContext.PropertyChanged += ExternalContextOnPropertyChanged;
            }

            // Runs as a full-context update: every change flag is set and sample types are
            // reloaded from the new context.
            OnExternalContextUpdated();
        }

        private void ExternalContextOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnExternalContextUpdated(e.PropertyName);
        }

        private void OnExternalContextUpdated(string updatedPropertyName = null)
        {
            // A null or empty property name means the whole context changed, so every flag is set
            // and sample types are reloaded.
            var isAllUpdated = string.IsNullOrEmpty(updatedPropertyName);
            // Example: a SampleNames notification sets only sampleNamesChanged; a Units
            // notification sets no flag, syncs units and still raises ExternalContextChanged with
            // all flags false.
            bool sampleTypesChanged = string.Equals(updatedPropertyName, SampleTypesPropertyName)
                                      || isAllUpdated;
            bool sampleTablesChanged = string.Equals(updatedPropertyName, SampleTablesPropertyName)
                                       || isAllUpdated;
            bool matrixTablesChanged = string.Equals(updatedPropertyName, MatrixTablesPropertyName)
                                       || isAllUpdated;
            bool sampleNamesChanged = string.Equals(updatedPropertyName, SampleNamesPropertyName)
                                      || isAllUpdated;
            if (sampleTypesChanged)
            {
                UpdateSampleTypes();
            }

            // Units are synced only on an explicit Units notification, never on a full context
            // update.
            if (string.Equals(updatedPropertyName, UnitsPropertyName))
            {
                UpdateMtaRawMatrixUnits();
            }

            RaiseExternalContextChanged(new ExternalContextChangedEventArgs(
                sampleTypesChanged,
                sampleTablesChanged,
                matrixTablesChanged,
                sampleNamesChanged));
        }

        private void UpdateSampleTypes()
        {
            // Both the dictionary and the key list are replaced, so the next transform factory and
            // new sample-dependent items use the new types.
            SampleTypesInfo = ExternalContext.GetLayoutSampleTypesInfo();
            _sampleTypes = SampleTypesInfo.Select(type => type.Key).ToList();
        }

        private IMatrixFacade GetMatrixByIdOrFirst(string id)
        {
            // With exactly one matrix available it is used whatever id was asked for; otherwise
            // the id must match or null is returned.
            return MatrixCollection.Count() == 1 
                ? MatrixCollection.First() 
                : MatrixCollection.FirstOrDefault(x => x?.Id == id);
        }

        public void ApplySupportedMeasurements(SupportedMeasurements measurements)
        {
            // Without measurements the model's raw matrices are used, with both numeric arguments
            // zero; Model must be set for that fallback.
            SupportedMeasurements = measurements ?? new SupportedMeasurements(Model.GetRawMatrices(), 0, 0);
            InitializeMatrixCollection();
        }

        private int GetNewIndexToMove(int oldIndex, ListItemMoveDirection moveDirection)
        {
            switch (moveDirection)
            {
                case ListItemMoveDirection.Top:
                    return 0;
                case ListItemMoveDirection.Up:
                    return oldIndex -1;
                case ListItemMoveDirection.Down:
                    return oldIndex + 1;
                case ListItemMoveDirection.Bottom:
                    // Bottom is passed on as -1, and Top as 0, to the model's move methods, which
                    // turn these targets into the real final index they return.
                    return -1;
                default:
                    return oldIndex;
            }
        }

        public void RequestOpenHelpTopic(string topicId)
        {
            // The hub only forwards the topic id; opening the topic is left to the subscribers.
            OpenHelpTopicRequested?.Invoke(this, new OpenHelpTopicRequestedEventArgs(topicId));
        }

        private void UpdateMtaRawMatrixUnits()
        {
            if (Model?.Matrices == null)
            {
                return;
            }

            // Units are copied by position, so supported measurement i must correspond to model
            // matrix i; extra measurements beyond the model's matrices are ignored.
            for (int i = 0; i < SupportedMeasurements.Matrices.Length; i++)
            {
                // Example: three supported measurements and two model matrices copy units for
                // indexes 0 and 1 and stop.
                if (Model.Matrices.Length <= i)
                {
                    break;
                }

                Model.Matrices[i].Units = SupportedMeasurements.Matrices[i].Units;
            }

            // Written once after the loop; if no unit actually changed, WriteConfigToXml raises
            // nothing.
            WriteConfigToXml();
        }

        private bool ValidateCollectionIndex(ICollection collection, int index)
        {
            // Negative, out-of-range or null inputs return false, which lets callers chain checks
            // before indexing.
            return collection != null && index > -1 && collection.Count > index;
        }
    }
}
