/*
 * Keeps the items of a selection property in step with an external context object. The
 * ItemsSource= entry of the control settings names a property on that context, possibly with an
 * index. The package reads that property through reflection, unwraps an array element or
 * dictionary entry when it is indexed, and pushes the resulting list into the bound property on
 * the control's dispatcher. It follows ExternalContextChanged to swap contexts and the context's
 * PropertyChanged to reload the list; Dispose removes both subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NormeRex.Common;
using NormeRex.Desktop.Controls.CustomProperties;
using NormeRex.Desktop.Controls.Helpers;
using NormeRex.Desktop.Editors;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls.Editors
{
    internal class SelectionPropertyEditorPackage : IDisposable
    {
        const string ItemsSourceKey = "ItemsSource=";

        readonly string _itemsSourcePropertyName;
        /// <summary>
        /// Set on each collection read to the property name parsed from the ItemsSource path, and
        /// used to filter the context's PropertyChanged notifications.
        /// </summary>
        string _itemPropertyName;

        public SelectionPropertyEditorPackage(DependencyObject editorControl, SelectionBoundProperty property, string customControlSettings = null)
        {
            EditorControl = editorControl ?? throw new ArgumentNullException(nameof(editorControl));
            Property = property ?? throw new ArgumentNullException(nameof(property));
            // Assigned before RebindToContext, which reads it while loading the first items.
            _itemsSourcePropertyName = ResolveDynamicCollectionReference(customControlSettings ?? Property.CustomControlSettings);
            Property.ExternalContextChanged += OnExternalContextChanged;
            RebindToContext(property.ExternalContext);
        }

        public DependencyObject EditorControl { get; set; }

        public SelectionBoundProperty Property { get; set; }

        public IExternalContext ExternalContext { get; set; }

        string ResolveDynamicCollectionReference(string customControlSettings)
        {
            // For settings Mode=x;ItemsSource=Regions the result is Regions. Without an entry
            // starting with ItemsSource= it is null, which later makes
            // GetDynamicExternalCollection return null.
            var reference = customControlSettings
                .Split(';')
                .Where(setting => setting.StartsWith(ItemsSourceKey))
                .Select(setting => setting.Substring(ItemsSourceKey.Length))
                .FirstOrDefault();
            return reference;
        }

        void OnExternalContextChanged(BoundPropertyBase arg1, IExternalContext externalContext)
        {
            RebindToContext(externalContext);
        }

        /// <summary>
        /// The old context is unsubscribed before the swap and the new one subscribed after the
        /// load, so a context never holds two handlers from this package. This load passes true as
        /// suppressSelectionAdjustment, unlike reloads from PropertyChanged, which pass false.
        /// </summary>
        void RebindToContext(IExternalContext externalContext)
        {
            if (ExternalContext != null)
            {
                ExternalContext.PropertyChanged -= OnExternalContextPropertyChanged;
            }

            ExternalContext = externalContext;
            UpdateCollection(true);

            if (ExternalContext != null)
            {
                ExternalContext.PropertyChanged += OnExternalContextPropertyChanged;
            }
        }

        private void OnExternalContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the property named in the ItemsSource path, or to all properties
            // (null or empty PropertyName), trigger a reload.
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName.Equals(_itemPropertyName))
            {
                UpdateCollection();
            }
        }

        IEnumerable<ISelectableValue> GetDynamicExternalCollection()
        {
            if (string.IsNullOrEmpty(_itemsSourcePropertyName))
            {
                return null;
            }

            var isArrayExpressionFound = PropertyPathHelper.RecognizeProperty(_itemsSourcePropertyName, out var finalProperty, out var index);

            _itemPropertyName = finalProperty;
            // The index from RecognizeProperty is lowered by one before use, so a parsed 1 selects
            // array element 0 or the first dictionary entry.
            index--;

            var pi = ExternalContext?.GetType().GetProperty(finalProperty);
            if (pi == null)
            {
                return null;
            }

            // The index goes to the getter only when the property is itself an indexer; otherwise
            // the whole value is read and indexed afterwards.
            var indexParameters = isArrayExpressionFound && pi.GetIndexParameters().Length > 0 ? new object[] { index } : null;
            var collection = pi.GetValue(ExternalContext, indexParameters);
            var type = pi.PropertyType;

            // Without an index, a value that is not an IEnumerable<ISelectableValue> yields null.
            if (!isArrayExpressionFound)
            {
                return collection as IEnumerable<ISelectableValue>;
            }

            return ConvertToDynamicExternalCollection(type, collection, index);
        }

        static IEnumerable<ISelectableValue> ConvertToDynamicExternalCollection(Type propertyType, object propertyValue, int index)
        {
            if (propertyType.IsArray)
            {
                var arrays = propertyValue as IEnumerable<ISelectableValue>[];
                if (arrays == null)
                {
                    return null;
                }

                return arrays[index];
            }
            else
            {
                var dictionary = propertyValue as IReadOnlyDictionary<string, ISelectableValue[]>;
                // A mismatched array type yields null, but a mismatched dictionary yields an empty
                // list. The dictionary entry is picked by its position in enumeration order, not
                // by key.
                if (dictionary == null) return Array.Empty<ISelectableValue>();

                var value = dictionary.ElementAt(index);
                return value.Value;
            }
        }

        void UpdateCollection(bool suppressSelectionAdjustment = false)
        {
            try
            {
                // The list is built on the calling thread. The catch below covers this read and
                // the queuing, while the queued delegate runs later outside it.
                var items = GetDynamicExternalCollection()?.ToList();

                // Queued on the control's dispatcher because context changes may be raised on
                // other threads; the control's items are read there too.
                EditorControl.Dispatcher.BeginInvoke(() =>
                {
                    // When the new list equals the combo's current ItemsSource item by item, the
                    // update is skipped; a null list always goes through to the property.
                    if (items != null && EditorControl is TemplatedComboBox templatedComboBox)
                    {
                        var currentItems = templatedComboBox.ItemsSource as IEnumerable<ISelectableValue>;
                        if (CompareCollection(items, currentItems))
                            return;
                    }

                    Property.UpdateCollection(items, suppressSelectionAdjustment);
                });
            }
            catch (Exception exception)
            {
                Logger.Error($"Failed to update items collection for {Property.Name}.", exception);
            }
        }

        bool CompareCollection(IEnumerable<ISelectableBase> firstCollection, IEnumerable<ISelectableBase> secondCollection)
        {
            // Arrays are used as they are and other sequences are copied. A null sequence or
            // different lengths count as different; otherwise items are compared in order with
            // Equals.
            var array1 = firstCollection as ISelectableBase[] ?? firstCollection?.ToArray();
            var array2 = secondCollection as ISelectableBase[] ?? secondCollection?.ToArray();

            if (array1 == null || array2 == null || array1.Length != array2.Length)
                return false;

            for (var i = 0; i < array2.Length; i++)
            {
                if (!array1[i]
                    .Equals(array2[i]))
                    return false;
            }
            return true;
        }

        #region Dispose Implementation

        ~SelectionPropertyEditorPackage()
        {
            ReleaseUnmanagedResources();
        }

        void ReleaseUnmanagedResources()
        {
            if (ExternalContext != null)
            {
                ExternalContext.PropertyChanged -= OnExternalContextPropertyChanged;
            }

            // Both the finalizer and Dispose come here; Dispose also suppresses finalization so
            // the unsubscribing is not repeated.
            Property.ExternalContextChanged -= OnExternalContextChanged;
        }

        public void Dispose()
        {
            ReleaseUnmanagedResources();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
