/*
 * Edits a report's content selection held in the string property Value, which stores serialized
 * entries that carry item ids, and shows it as included and excluded lists in a
 * ReportContentSelectorControl. A change to Value is deserialized into cachedContent.
 * RebuildControlContent then fills the excluded list with every item the external context maps to
 * reportIndex and moves the cached ids into the included list in cached order. When the user
 * includes, excludes or moves an item, the handlers update cachedContent and serialize it back
 * into Value. suppressSetValue keeps that write from rebuilding the lists until a 500 ms delay has
 * passed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Xml;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.PropertyEditor.EditorControls;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.MatrixTransform.EditorControl.Controls
{
    public class ReportContentSelectorPanelControl : PanelCustomPropertyEditorControlBase
    {
        // ELEMENT //
        private const string ElementName = "Content";

        // PRIVATE FIELDS //
        private bool suppressSetValue;
        private object currentContext;
        private string currentValuePropertyName;
        private bool currentContextIsWriteable;
        private IExternalContext externalContext;
        /// <summary>
        /// Selected entries in included order, and exactly what gets serialized into Value; null
        /// stands for no selection. Ids the current report does not offer stay here and are still
        /// written back.
        /// </summary>
        private MatrixTransformAnalysisReportTransformContentContent[] cachedContent;
        /// <summary>
        /// Key into the context's item map; stays 0 until Initialize parses a setting.
        /// </summary>
        private int reportIndex;

        /// <summary>
        /// Restarted on every own write; only its Elapsed handler clears suppressSetValue, so
        /// rebuilds stay blocked until 500 ms after the last write.
        /// </summary>
        private readonly DelayOperationEngine refreshDataContainerSummary = new DelayOperationEngine(500);
        private readonly ReportContentSelectorControl contentSelector = new ReportContentSelectorControl();
        /// <summary>
        /// Shared with the selector by reference, so moves the selector makes between lists land in
        /// these collections, which RebuildControlContent clears and refills.
        /// </summary>
        private readonly ObservableCollection<ISelectableItem>
            excludedContent = new ObservableCollection<ISelectableItem>();
        private readonly ObservableCollection<ISelectableItem>
            includedContent = new ObservableCollection<ISelectableItem>();

        // DEPENDENCY PROPERTIES //
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string),
                typeof(ReportContentSelectorPanelControl), new PropertyMetadata(null, OnValueChanged));

        // CONSTRUCTOR //
        static ReportContentSelectorPanelControl()
        {
            // Makes WPF look up a default style keyed by this type instead of the base type's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ReportContentSelectorPanelControl),
                new FrameworkPropertyMetadata(typeof(ReportContentSelectorPanelControl)));
        }

        public ReportContentSelectorPanelControl()
        {
            contentSelector.IncludedContent = includedContent;
            contentSelector.ExcludedContent = excludedContent;
            contentSelector.ItemIncluded += ContentSelectorOnItemIncluded;
            contentSelector.ItemExcluded += ContentSelectorOnItemExcluded;
            contentSelector.IncludedItemMoved += ContentSelectorOnIncludedItemMoved;
            // Ends the quiet period started by SerializeValueContent, after which bound Value
            // changes and map changes rebuild the lists again.
            refreshDataContainerSummary.Elapsed += _ => { suppressSetValue = false; };
        }

        public string Value
        {
            // Returns null when Value is null, which is the default until a binding or setter
            // supplies one.
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ReportContentSelectorPanelControl analysisOptions = (ReportContentSelectorPanelControl)d;
            // The value came from SerializeValueContent, so cachedContent and the lists already
            // match it.
            if (analysisOptions.suppressSetValue)
            {
                return;
            }

            // Deserialize must come first because the rebuild reads cachedContent.
            analysisOptions.DeserializeValueContent();
            analysisOptions.RebuildControlContent();
        }

        private void ContentSelectorOnItemIncluded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (null == e.NewItems)
            {
                return;
            }

            foreach (object item in e.NewItems)
            {
                ISelectableItem newItem = item as ISelectableItem;
                if (null != newItem)
                {
                    MatrixTransformAnalysisReportTransformContentContent newContent
                        = new MatrixTransformAnalysisReportTransformContentContent
                    {
                        ItemId = newItem.Value
                    };
                    // Appended at the end, so newly included items take the last places in the
                    // stored order, in NewItems order.
                    cachedContent = cachedContent.AddItem(newContent);
                }
            }

            SerializeValueContent();
        }

        private void ContentSelectorOnItemExcluded(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A negative OldStartingIndex drops the whole cached selection rather than guessing
            // which entry left; otherwise the stored entries are removed by the excluded item ids.
            if (e.OldStartingIndex > -1)
            {
                ISelectableItem[] removedItems = e.OldItems.OfType<ISelectableItem>().ToArray();
                // Every stored entry whose id matches a removed row is dropped, duplicates
                // included.
                cachedContent = cachedContent.Where(x => !removedItems.Any(r => string.Equals(r.Value, x.ItemId))).ToArray();
            }
            else
            {
                cachedContent = null;
            }
            SerializeValueContent();
        }

        private void ContentSelectorOnIncludedItemMoved(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Stored ids not offered for this report have no row in the included list, so the
            // stored entries are found by the ids of the moved row and of the row it swapped with.
            int oldIndex = Array.FindIndex(cachedContent, x => string.Equals(x.ItemId, includedContent[e.NewStartingIndex].Value));
            int newIndex = Array.FindIndex(cachedContent, x => string.Equals(x.ItemId, includedContent[e.OldStartingIndex].Value));
            // Both indexes are positions in cachedContent, not in the included list; with cache
            // [A, B] and B moved up so the list reads [B, A], oldIndex is 1 and newIndex is 0,
            // giving MoveItem(1, 0).
            cachedContent.MoveItem(oldIndex, newIndex);
            SerializeValueContent();
        }

        private void RebuildControlContent()
        {
            excludedContent.Clear();
            includedContent.Clear();
            try
            {
                // Read through dynamic so any context exposing TransformReportItemsMap works; a
                // missing property throws and is caught below, while a null context or a map of
                // another type gives null.
                Dictionary<int, IEnumerable<ISelectableItem>>
                    contentLookupMap = ((dynamic)externalContext)?.TransformReportItemsMap as Dictionary<int, IEnumerable<ISelectableItem>>;
                IEnumerable<ISelectableItem> allItemsForReport
                    = contentLookupMap != null && contentLookupMap.ContainsKey(reportIndex)
                        ? contentLookupMap[reportIndex] : null;
                // No items for this report leaves both lists empty and the summary unchanged.
                if (null == allItemsForReport)
                {
                    return;
                }

                // Every offered item starts out excluded; cached ids are then moved across.
                excludedContent.AddRange(allItemsForReport);

                // Runs before the null check so an empty selection still shows "(None)".
                RefreshDataContainerSummary();

                if (null == cachedContent)
                {
                    return;
                }

                // Included order follows cachedContent; an id the report does not offer is
                // skipped, and a repeated id finds nothing the second time because its row was
                // already moved.
                foreach (MatrixTransformAnalysisReportTransformContentContent item in cachedContent)
                {
                    ISelectableItem lookup = excludedContent.FirstOrDefault(x => string.Equals(x.Value, item.ItemId));
                    if (null == lookup)
                    {
                        continue;
                    }
                    excludedContent.Remove(lookup);
                    includedContent.Add(lookup);
                }
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                // The lists stay cleared when the context has no such property.
                return;
            }
        }

        private void SerializeValueContent()
        {
            string value = MatrixTransformAnalysisSerializer.SerializeItems(cachedContent, ElementName);
            // Set before writing so the resulting OnValueChanged skips the rebuild.
            suppressSetValue = true;
            // SetCurrentValue keeps the binding in place, so a TwoWay binding pushes the string to
            // the edited property.
            SetCurrentValue(ValueProperty, value);
            refreshDataContainerSummary.Restart(null);
            RefreshDataContainerSummary();
        }

        private void DeserializeValueContent()
        {
            cachedContent = MatrixTransformAnalysisSerializer.DeserializeItems<MatrixTransformAnalysisReportTransformContentContent>(Value);
        }

        private void RefreshDataContainerSummary()
        {
            // Ids "A" and "B" give "A, B"; a null or empty selection gives "(None)".
            _container.Summary = (null != cachedContent && cachedContent.Length > 0)
                                ? String.Join(", ", cachedContent.Select(x => x.ItemId).ToArray())
                                : "(None)";
        }

        protected override DataContainerBase SetupDataContainer()
        {
            // Hands the container the same selector instance the panel feeds, so both act on one
            // control.
            return new DataContainer(contentSelector);
        }

        protected class DataContainer : DataContainerBase
        {
            private readonly ReportContentSelectorControl contentSelector;

            public DataContainer(ReportContentSelectorControl contentSelector)
            {
                this.contentSelector = contentSelector;
            }

            public ReportContentSelectorControl CustomControl { get { return contentSelector; } }
        }

        public override void Initialize(string settings)
        {
            // "ReportIndex=3" yields 3; the anchors reject any extra text, such as
            // "ReportIndex=3;x".
            const string pattern = @"^ReportIndex=(?<idx>\d+)$";
            string reportIndexStr = Regex.Match(settings, pattern).Groups["idx"].Value;
            int rIdx;
            // No match gives an empty group and a too large number fails to parse; either way the
            // previous index and lists stay.
            if (!Int32.TryParse(reportIndexStr, out rIdx)) {
                return;
            }

            reportIndex = rIdx;
            RebuildControlContent();
        }

        public override void SetExternalContext(IExternalContext externalContext)
        {
            if (null != this.externalContext)
            {
                // Detaches from the old context so it no longer triggers rebuilds for this panel.
                this.externalContext.PropertyChanged -= OnExternalContextPropertyChanged;
            }

            this.externalContext = externalContext;
            // Rebuilds right away from the new context's map, before listening for later map
            // changes.
            RebuildControlContent();

            if (null != this.externalContext)
            {
                this.externalContext.PropertyChanged += OnExternalContextPropertyChanged;
            }
        }

        private void OnExternalContextPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Ignored while own writes are settling, and for every property other than the item
            // map.
            if (suppressSetValue || !string.Equals(e.PropertyName, "TransformReportItemsMap"))
            {
                return;
            }

            RebuildControlContent();
        }

        public override void SetupValueBinding(object context, string valuePropertyName, bool isWriteable)
        {
            this.currentContext = context;
            this.currentValuePropertyName = valuePropertyName;
            this.currentContextIsWriteable = isWriteable;
            contentSelector.CanEdit = isWriteable;
            // TwoWay only when writeable, so edits reach the source at once; otherwise the panel
            // only reflects it.
            Binding valuesBinding = new Binding(currentValuePropertyName)
            {
                Mode = currentContextIsWriteable ? BindingMode.TwoWay : BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Source = currentContext,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true
            };
            BindingOperations.SetBinding(this, ValueProperty, valuesBinding);
        }

        public override void SetupSingleSelectionBinding(object context, string collectionPropertyName, string selectedIndexPropertyName)
        {
            // This control supports only value binding.
            throw new NotSupportedException("");
        }

        public override void ClearValueBinding()
        {
            currentContext = null;
            currentValuePropertyName = null;
            // Returns to the writeable default; contentSelector.CanEdit keeps its last setting.
            currentContextIsWriteable = true;
            BindingOperations.ClearBinding(this, ValueProperty);
        }

        public override bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage)
        {
            // Every value is accepted; the panel does no validation of its own.
            errorMessage = null;
            return true;
        }

        public override void InvokeOpeningFocus()
        {
            // nothing for the moment
        }
    }
}
