/*
 * Keeps a selection property's item list in step with a collection that is read by reflection from
 * an external context object. The constructor takes the member path from the ItemsSource= entry of
 * the control settings, subscribes to the property's context changes and binds to the current
 * context. RebindToContext moves the PropertyChanged subscription from one context to the next and
 * refills the list. Each refill reads the named member, can pick one element of an array or
 * dictionary, and hands the list to the property on the control's dispatcher. Dispose, called by
 * the editors' Detach, removes both subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using NormeRex.Desktop.PropertyEditor.CustomProperties;
using NormeRex.Desktop.PropertyEditor.EditorControls;
using NormeRex.Desktop.PropertyEditor.Helpers;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.Desktop.PropertyEditor.Editors
{
    internal class SelectionPropertyEditorPackage : IDisposable
    {
        private const string ItemsSourceKey = "ItemsSource=";

        /// <summary>
        /// Member path taken from the settings, or null when there is no ItemsSource= entry; in
        /// that case every refill passes null items.
        /// </summary>
        private readonly string _itemsSourcePropertyName;
        /// <summary>
        /// Set on each refill from the parsed path and compared with the member names in change
        /// notifications.
        /// </summary>
        private string _itemPropertyName;
        public SelectionPropertyEditorPackage(DependencyObject editorControl, SelectionBoundProperty property, string customControlSettings = null)
        {
            if (editorControl == null)
            {
                throw new ArgumentNullException("editorControl");
            }

            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            EditorControl = editorControl;
            Property = property;
            // An explicit settings string, such as the one SelectableTypeEditor passes with its
            // references resolved, takes precedence over the property's own.
            _itemsSourcePropertyName = ResolveDynamicCollectionReference(customControlSettings ?? Property.CustomControlSettings);

            Property.ExternalContextChanged += OnExternalContextChanged;
            RebindToContext(property.ExternalContext);
        }

        public DependencyObject EditorControl { get; set; }
        public SelectionBoundProperty Property { get; set; }
        public IExternalContext ExternalContext { get; set; }

        /// <summary>
        /// Unhooks from the context and the property when collected; until then those events keep
        /// this package reachable, so the editor's Detach unhooks it through Dispose.
        /// </summary>
        ~SelectionPropertyEditorPackage()
        {
            RebindToContext(null);
            Property.ExternalContextChanged -= OnExternalContextChanged;
        }

        public void Dispose()
        {
            if (ExternalContext != null)
            {
                ExternalContext.PropertyChanged -= OnExternalContextPropertyChanged;
            }
            Property.ExternalContextChanged -= OnExternalContextChanged;
            GC.SuppressFinalize(this);
        }

        private string ResolveDynamicCollectionReference(string customControlSettings)
        {
            // Takes the first ;-separated entry that starts with ItemsSource= and returns the rest
            // of it, so A=1;ItemsSource=Options gives Options. With no such entry the result is
            // null.
            var value = customControlSettings.Split(';')
                .Where(setting => setting.StartsWith(ItemsSourceKey))
                .Select(setting => setting.Substring(ItemsSourceKey.Length))
                .FirstOrDefault();

            return value;
        }

        private void OnExternalContextChanged(BoundPropertyBase arg1, IExternalContext externalContext)
        {
            RebindToContext(externalContext);
        }
        
        private void RebindToContext(IExternalContext externalContext)
        {
            // The old context is unhooked before it is replaced, so it no longer triggers refills
            // for this package.
            if (ExternalContext != null)
            {
                ExternalContext.PropertyChanged -= OnExternalContextPropertyChanged;
            }
            ExternalContext = externalContext;
            // Passes suppressSelectionAdjustment as true, unlike the refills that context
            // notifications trigger.
            UpdateCollection(true);
            if (ExternalContext != null)
            {
                ExternalContext.PropertyChanged += OnExternalContextPropertyChanged;
            }
        }

        private void OnExternalContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change to the member named in the settings, or to all members (a null or empty
            // name), triggers a refill; that member's name is known only after the first lookup.
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName.Equals(_itemPropertyName))
            {
                UpdateCollection();
            }
        }       

        private IEnumerable<ISelectableItem> GetDynamicExternalCollection()
        {
            if (string.IsNullOrEmpty(_itemsSourcePropertyName))
            {
                return null;
            }
            
            string itemPropertyName;
            int i;
            // RecognizeProperty splits the path into a member name and a number and returns
            // whether the path addresses an array or dictionary element. The number is then
            // decremented, so a parsed 3 selects element 2.
            var isArrayOrDictionary = _itemsSourcePropertyName.RecognizeProperty(out itemPropertyName, out i);
            _itemPropertyName = itemPropertyName;
            i--;

            // The member is looked up by name on the context's runtime type; when there is no
            // context or no such public property, the result is null.
            var itemsPropertyInfo = ExternalContext?.GetType().GetProperty(itemPropertyName);
            if (itemsPropertyInfo == null)
            {
                return null;
            }

            // An indexed property gets the index as its argument; a plain property is read without
            // one.
            var indexerParameters = isArrayOrDictionary && itemsPropertyInfo.GetIndexParameters().Length > 0 ? 
                new object[] { i } : null;
            var propertyValue = itemsPropertyInfo.GetValue(ExternalContext, indexerParameters);
            var propertyType = itemsPropertyInfo.PropertyType;
            return isArrayOrDictionary ? ConvertToDynamicExternalCollection(propertyType, propertyValue, i) : 
                propertyValue as IEnumerable<ISelectableItem>;            
        }

        private static IEnumerable<ISelectableItem> ConvertToDynamicExternalCollection(Type propertyType, object propertyValue, int index)
        {
            if (propertyType.IsArray && propertyType.GetElementType() == typeof(IEnumerable<ISelectableItem>))
            {
                return (propertyValue as IEnumerable<ISelectableItem>[])?[index];
            }

            // Any value that isn't a string-keyed dictionary of item collections gives an empty
            // list. Otherwise the entry at the index is taken in the dictionary's enumeration
            // order, not looked up by key.
            var propertyDictionary = propertyValue as Dictionary<string, IEnumerable<ISelectableItem>>;
            if (propertyDictionary == null)
            {
                return Enumerable.Empty<ISelectableItem>();
            }

            return propertyDictionary.ElementAt(index).Value;
        }

        private void UpdateCollection(bool suppressSelectionAdjustment = false)
        {
            // The items are read on the calling thread. The property update runs later on the
            // control's dispatcher, so it happens on the UI thread after this method returns.
            var items = GetDynamicExternalCollection()?.ToList();            
            var editorControl = EditorControl as TemplatedComboBox;
            // If the new items match the ones already shown by display name and value, nothing is
            // updated, which avoids resetting the selection on repeated notifications.
            Action action = () =>
            {
                if (items != null && editorControl != null && 
                    CompareCollection(items, editorControl.ItemsSource as IEnumerable<ISelectableItem>))
                {
                    return;
                }
                Property.UpdateCollection(items, suppressSelectionAdjustment);
            };
            EditorControl.Dispatcher.BeginInvoke(action);
        }

        protected bool CompareCollection(IEnumerable<ISelectableItem> firstCollection, IEnumerable<ISelectableItem> secondCollection)
        {
            var item1 = firstCollection as ISelectableItem[] ?? firstCollection.ToArray();
            var item2 = secondCollection as ISelectableItem[] ?? secondCollection.ToArray();

            if (item1.Length != item2.Length)
            {
                return false;
            }

            // Compares item by item in order, using DisplayName and Value with the != operator, so
            // a reordered list counts as different.
            for (var i = 0; i < item2.Length; i++)
            {
                if (item1[i].DisplayName != item2[i].DisplayName || item1[i].Value != item2[i].Value)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
