/*
 * Edits the Expression By Sample Group settings of one matrix transform as a two-column table,
 * with sample groups on the left and expressions on the right, plus an optional sample-type check
 * list. On construction, and whenever the data hub asks for an XML update or the plate layout
 * changes, initData reloads the config, rebuilds the sample types and the transform list, decides
 * which panels show, and fills the table through an EBSGSerializer built from the selected
 * settings. Table edits restart a delay engine, and its elapsed handler saves on the UI thread.
 * Checkbox changes save at once. Saving writes expressions and checked types into the selected
 * settings object, replaces the config in the hub XML and raises a package-edited event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Series;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.PropertyGrid;

namespace ImportWizard
{
    internal class ExpressionBySampleGroupEditor : TransformEditorBase, IDataErrorReporter
    {
        private readonly ExpressionBySampleGroupSection model;
        private const string DefaultTitle = "Expression";
        private const string TransformRequiredMessage = "At least one 'Expression By Sample Group' transform required.";
        /// <summary>
        /// Formatted with TransNum, which is one-based, when the configured transform number
        /// matches no listed transform.
        /// </summary>
        public const string TransformMissingFormat = "Transform 'Expression By Sample Group' with index {0} is missing.";

        /// <summary>
        /// True only while commitPackageChanges runs, so the hub's update notification does not
        /// reload this editor mid-save.
        /// </summary>
        private bool isSavingData;
        /// <summary>
        /// True while setTableData fills the table, so the editor's own DataChanged events do not
        /// schedule a save.
        /// </summary>
        private bool isDataSetting;
        /// <summary>
        /// Each table edit restarts this engine, so a burst of edits ends in a single save once
        /// edits stop.
        /// </summary>
        private readonly DelayOperationEngine delayOperationEngine = new DelayOperationEngine(300d);
        private readonly NormeRex.Desktop.Controls.SeriesTableEditor editor = new NormeRex.Desktop.Controls.SeriesTableEditor();
        private readonly ObservableCollection<CheckableItem> checkableSampleTypes = new ObservableCollection<CheckableItem>();
        /// <summary>
        /// Each entry's Value is a position in the hub's transform list, not a position in this
        /// collection.
        /// </summary>
        private readonly ObservableCollection<Selectable<int>> transforms = new ObservableCollection<Selectable<int>>();

        public ExpressionBySampleGroupEditor(IDependencyContainer dependenciesContainer, ExpressionBySampleGroupSection model)
            : base(dependenciesContainer, model)
        {
            if (model == null)
                throw new System.ArgumentNullException("model");

            this.model = model;
            // Handlers and column titles are set before initData, so the first load already fills
            // a configured table.
            initDelayOperationEngine();
            initData();
        }

        private ExpressionBySampleGroupSection EbsgModel { get { return model; } }

        public NormeRex.Desktop.Controls.SeriesTableEditor TableEditor { get { return editor; } }

        #region Properties

        private MatrixTransformAnalysis MtaConfig { get; set; }

        /// <summary>
        /// One-based number of a fixed transform; zero or less means none is fixed and the first
        /// listed transform is used.
        /// </summary>
        private int TransNum { get { return EbsgModel.TransNum; } }

        private bool ShowSampleTypesSelector { get { return EbsgModel.ShowSampleTypesSelector; } }

        private NormeRex.Data.MatrixTransform.EBSGSerializer Serializer { get; set; }

        private NormeRex.Data.Xml.MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup SelectedTransformSettings { get; set; }


        public string Description { get { return EbsgModel.Description; } }

        public IEnumerable<CheckableItem> CheckableSampleTypes { get { return checkableSampleTypes; } }

        public IEnumerable<Selectable<int>> Transforms { get { return transforms; } }

        private Selectable<int> SelectedTransform { get; set; }

        /// <summary>
        /// Index into transforms, or -1 when nothing is selected; any value outside the list clears
        /// the selection. Every set reloads the settings and table, even when the value is
        /// unchanged.
        /// </summary>
        public int SelectedTransformIndex
        {
            get { return transforms.IndexOf(SelectedTransform); }
            set
            {
                this.SelectedTransform = value >= 0 && value < transforms.Count
                    ? transforms[value]
                    : null;
                this.RaisePropertyChanged("SelectedTransformIndex");
                this.selectedTransformChanged();
            }
        }

        private void selectedTransformChanged()
        {
            // With no selection this is null, and updateTableData then returns early, so the table
            // keeps its previous rows.
            this.SelectedTransformSettings = fromMtaConfig();
            this.updateTableData();
        }


        private bool isTransformSelectionIsAvailable;
        public bool IsTransformSelectionAvailable
        {
            get { return isTransformSelectionIsAvailable; }
            set { isTransformSelectionIsAvailable = value; RaisePropertyChanged("IsTransformSelectionAvailable"); }
        }

        private bool isNotificationAvailable;
        public bool IsNotificationAvailable
        {
            get { return isNotificationAvailable; }
            set { isNotificationAvailable = value; RaisePropertyChanged("IsNotificationAvailable"); }
        }

        private string notificationDescription;
        public string NotificationDescription
        {
            get { return notificationDescription; }
            set { notificationDescription = value; RaisePropertyChanged("NotificationDescription"); }
        }

        private bool isTableEditorAvailable;
        public bool IsTableEditorAvailable
        {
            get { return isTableEditorAvailable; }
            set { isTableEditorAvailable = value; RaisePropertyChanged("IsTableEditorAvailable"); }
        }

        private bool isSampleTypesSelectorAvailable;
        public bool IsSampleTypesSelectorAvailable
        {
            get { return isSampleTypesSelectorAvailable; }
            private set { isSampleTypesSelectorAvailable = value; RaisePropertyChanged("IsSampleTypesSelectorAvailable"); }
        }

        private bool isDescriptionAvailable;
        public bool IsDescriptionAvailable
        {
            get { return isDescriptionAvailable; }
            set { isDescriptionAvailable = value; RaisePropertyChanged("IsDescriptionAvailable"); }
        }

        private string sampleTypesSummary = "(All)";
        public string SampleTypesSummary
        {
            get { return sampleTypesSummary; }
            set { sampleTypesSummary = value; RaisePropertyChanged("SampleTypesSummary"); }
        }
        #endregion

        /// <summary>Occurs when table is modified by user.</summary>
        private void ProcessEditorDataChanged(object sender, EventArgs e)
        {
            if (!isDataSetting)
                delayOperationEngine.Restart(default(EventArgs));
        }

        private void initData()
        {
            // The config must load first, because setting SelectedTransformIndex inside
            // updateTransforms reads it. Sample types are built before the table so the checked
            // state has items to update, and updateTransforms sets NotificationDescription before
            // updateUi reads it.
            MtaConfig = DataHub.GetMTAConfig();
            updateSampleTypes();
            updateTransforms();
            updateUi();

            if (!IsTableEditorAvailable)
                return;

            // The SelectedTransformIndex setter has already filled the table once; this repeats it
            // only when the panels show the table.
            updateTableData();
        }

        private void updateTableData()
        {
            if (SelectedTransform == null)
                return;

            // Rebuilt on each refresh because it depends on the current layout, the container
            // count and the settings' Types.
            Serializer = createSerializer();

            if (Serializer == null)
                return;

            updateCheckedSampleTypes();
            setTableData();
        }

        private void initDelayOperationEngine()
        {
            delayOperationEngine.Elapsed += delayedCommitData;
            //Sample Group
            TableEditor.SeriesDisabled = true;
            TableEditor.LeftColumnTitle = "Sample Group";
            // Removing before adding keeps the handler attached once.
            TableEditor.DataChanged -= ProcessEditorDataChanged;
            TableEditor.DataChanged += ProcessEditorDataChanged;
            // Only a null DataTitle falls back to "Expression"; an empty title is kept.
            TableEditor.RightColumnTitle = EbsgModel.DataTitle == null ? DefaultTitle : EbsgModel.DataTitle;
            DataHub.XmlSourceUpdateRequired += DataHub_XmlSourceUpdateRequired;
            DataHub.Layout.UserLayoutChanged += plateLayoutChanged;
            DataHub.Layout.PlateDataContainerChanged += plateLayoutChanged;
        }

        private NormeRex.Data.MatrixTransform.EBSGSerializer createSerializer()
        {
            // Gives null when no settings were found for the selected transform.
            if (SelectedTransformSettings == null)
                return null;
            return new EBSGSerializer(DataHub.Layout.CurrentLayout, DataHub.Layout.ContainerCount, SelectedTransformSettings.Types);
        }

        private void DataHub_XmlSourceUpdateRequired(object sender, UpdateReason e)
        {
            if (isSavingData)
                return;
            initData();
        }

        private void plateLayoutChanged(object sender, PlateBaseContainerChangedEventArgs<double> e)
        {
            // Layout events may arrive off the UI thread, and initData touches the table editor.
            invokeOnUiThread(this.initData);
        }

        private void updateUi()
        {
            // Example: TransNum 3 with no matching transform gives a notification, which hides the
            // table, the sample-type selector and the description.
            IsNotificationAvailable = !string.IsNullOrEmpty(this.NotificationDescription);
            IsTableEditorAvailable = !this.IsNotificationAvailable;
            IsSampleTypesSelectorAvailable = this.IsTableEditorAvailable ? this.ShowSampleTypesSelector : false;
            IsDescriptionAvailable = !this.IsNotificationAvailable && !string.IsNullOrEmpty(this.Description);
        }

        private void setTableData()
        {
            if (SelectedTransform == null)
                return;

            // Assigning rows and columns raises DataChanged; the flag makes
            // ProcessEditorDataChanged ignore those events.
            this.isDataSetting = true;
            var serializedData = Serializer.Deserialize(SelectedTransformSettings.Expression);
            // The row count follows the deserialized expressions, and the left columns come from
            // the serializer's sample names and colours as CSV.
            editor.NumRows = serializedData.Length;
            editor.LeftColumnType = LeftColumnType.Text;
            editor.LeftColumnColors = CsvFormatter.ConvertToCsv(Serializer.SampleColors);
            editor.LeftColumnData = CsvFormatter.ConvertToCsv(Serializer.SampleNames);
            // Stored expressions use invariant symbols and are shown in current-culture form;
            // getEditedSerializedData reverses this on save.
            editor.RightColumnData = serializedData.Select(ExpressionHelper.TranslateFromInvariantToCurrent).ToArray();
            this.isDataSetting = false;
        }

        private MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup fromMtaConfig()
        {
            if (SelectedTransform == null)
                return null;

            // Value indexes the config's transform list; ElementAtOrDefault gives null past its
            // end, and the cast gives null when the settings are of another type.
            var result = MtaConfig?.Transforms?.Transform
                ?.ElementAtOrDefault(SelectedTransform.Value)?
                .Settings.Item as MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup;

            return result;
        }


        private void delayedCommitData(object arg)
        {
            // The argument is ignored; the save is marshalled to the UI thread.
            invokeOnUiThread(save);
        }

        private string[] getEditedSerializedData()
        {
            return editor.GetRightColumnData().Select(ExpressionHelper.TranslateFromCurrentToInvariant).ToArray(); // Use Invariant symbol for serialization
        }

        private string[] getEditedSampleTypeIds()
        {
            return checkableSampleTypes.Where(i => i.IsSelected).Select(i => i.Value).ToArray();
        }

        private void save()
        {
            // No save happens while a notification hides the table or while no settings are
            // selected.
            if (!IsTableEditorAvailable)
                return;

            if (this.SelectedTransformSettings == null)
                return;

            saveTableDataToMtaConfigSettings();
            saveSampleTypesSelectionToMtaSettings();
            commitPackageChanges();
        }

        private void saveTableDataToMtaConfigSettings()
        {
            SelectedTransformSettings.Expression = serializeEditedData(getEditedSerializedData());
        }

        private void saveSampleTypesSelectionToMtaSettings()
        {
            SelectedTransformSettings.Types = serializeCheckedSampleTypes(getEditedSampleTypeIds());
        }

        private TransformSettingsExpressionBySampleGroupExpression[] serializeEditedData(string[] dataArr)
        {
            // Without a serializer this yields null, and that null is what gets stored as the
            // expression.
            return Serializer?.Serialize(dataArr);
        }

        private string serializeCheckedSampleTypes(string[] sampleTypeIdsArr)
        {
            return CsvFormatter.ConvertToCsv(sampleTypeIdsArr);
        }
        private void commitPackageChanges()
        {
            isSavingData = true;
            // The whole in-memory MtaConfig, with the edited settings, replaces the config section
            // of the hub's XML before it is saved and announced.
            string xmlConfig = MatrixTransformXmlHelper.ReplaceMtaConfig(DataHub.ConfigXml, MtaConfig);
            DataHub.SaveUpdatedConfigFile(xmlConfig, false);
            DataHub.RaisePackageEdited(false, false, true);
            isSavingData = false;
        }

        private void updateTransforms()
        {
            setSelectedTransformBasedOnMta();
            NotificationDescription = getNotificationDescription();
            // Selection is offered only when there are several candidates and no fixed transform
            // number.
            IsTransformSelectionAvailable = transforms.Count > 1 && TransNum < 1;
        }

        private string getNotificationDescription()
        {
            // Traces: with index -1 and TransNum 2, it shows "index 2 is missing"; with index -1,
            // TransNum 0 and no transforms, it shows the required message; with a selection, it
            // shows nothing.
            return SelectedTransformIndex <= -1
                ? TransNum > 0
                    ? string.Format(TransformMissingFormat, TransNum)
                    : transforms.Any()
                        ? null
                        : TransformRequiredMessage
                : null;
        }

        private void setSelectedTransformBasedOnMta()
        {
            transforms.Clear();
            foreach (var transform in getTransformNumbersAndNames())
                transforms.Add(transform);
            // Example: TransNum 2 selects the entry whose Value is 1, the second transform in the
            // hub list, only if that transform is of this class.
            SelectedTransformIndex = TransNum <= 0
                ? transforms.Any() ? 0 : -1
                : NormeRex.Common.CollectionExtensions.IndexOf(transforms, t => t.Value == TransNum - 1);
        }

        private IEnumerable<Selectable<int>> getTransformNumbersAndNames()
        {
            var enabledTransforms = DataHub.GetTransformClassNames();
            return enabledTransforms == null
                ? null
                : NormeRex.Data.Helpers.EnumerableExtensions.IndexesWhere(enabledTransforms, ci => ci == ClassName.ExpressionBySampleGroup).Select(createTransformNumberAndName);
        }

        private Selectable<int> createTransformNumberAndName(int transIndex)
        {
            return new Selectable<int>(transIndex, createTransformName(transIndex), null);
        }

        private string createTransformName(int transIndex)
        {
            string typeName = TransformsInformation.DictionaryInfo[ClassName.ExpressionBySampleGroup].DisplayName;
            return string.Format("{0}. {1}", transIndex + 1, typeName);
        }
        #region Sample Types Selector

        private void updateSampleTypes()
        {
            // Handlers are detached before the items are cleared and replaced, then attached to
            // the new items.
            unsubscribeFromSampleTypes();
            createCheckableSampleTypes();
            subscribeToSampleTypes();
        }

        private void updateCheckedSampleTypes()
        {
            if (Serializer == null)
                return;

            // Handlers are detached while selection is set in code, so restoring the saved state
            // does not trigger checkableSampleType_IsSelectedChanged and a save.
            unsubscribeFromSampleTypes();
            updateCheckableSampleTypesSelection();
            subscribeToSampleTypes();
            updateSampleTypesSummary();
        }

        private void subscribeToSampleTypes()
        {
            foreach (var checkableSampleType in checkableSampleTypes)
                checkableSampleType.IsSelectedChanged += checkableSampleType_IsSelectedChanged;
        }

        private void unsubscribeFromSampleTypes()
        {
            foreach (var checkableSampleType in checkableSampleTypes)
                checkableSampleType.IsSelectedChanged -= checkableSampleType_IsSelectedChanged;
        }

        private void updateCheckableSampleTypesSelection()
        {
            if (Serializer == null)
                return;

            foreach (var checkableSampleType in checkableSampleTypes)
                checkableSampleType.IsSelected = Serializer.TypeIds.Contains(int.Parse(checkableSampleType.Value));
        }

        private void createCheckableSampleTypes()
        {
            checkableSampleTypes.Clear();
            foreach (var sampleType in LayoutHelper.BuildSampleTypesCollection(Layout))
                checkableSampleTypes.Add(new CheckableItem(sampleType));
        }

        private void checkableSampleType_IsSelectedChanged(CheckableItem arg1, bool arg2)
        {
            // Current expressions are written with the old serializer before the serializer is
            // rebuilt from the new Types. The change is then committed at once, bypassing the
            // delay, and the table is filled again.
            saveTableDataToMtaConfigSettings();
            saveSampleTypesSelectionToMtaSettings();
            updateTableData();
            updateSampleTypesSummary();
            delayedCommitData(default(EventArgs));
            setTableData();
        }

        private void updateSampleTypesSummary()
        {
            SampleTypesSummary = SelectionSummaryBuilder.Build(checkableSampleTypes);
        }

        #endregion Sample Types Selector

        protected override bool ComputeReadOnly()
        {
            // Read-only when the base class says so, when input data may not be modified, or when
            // transform editing is not permitted.
            return base.ComputeReadOnly()
                || !Permissions.CanModifyInputData
                || !EnhancedSecurity.CanPerformOperation(Operations.EditTransforms, false, false);
        }

        protected override void RefreshReadOnly()
        {
            base.RefreshReadOnly();
            // Keeps the table editor's read-only state in step with this editor's.
            TableEditor.IsReadOnly = IsReadOnly;
        }

        private void invokeOnUiThread(Action action)
        {
            // Runs the action inline on the dispatcher's thread; from any other thread it blocks
            // until the dispatcher has run it.
            if (Thread.CurrentThread == TableEditor.Dispatcher.Thread)
                action();
            else
                TableEditor.Dispatcher.Invoke(action);
        }
    }
}
