using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using NormeRex.Desktop.Controls.CustomProperties;

namespace NormeRex.Desktop.Controls.Core
{
    /// <summary>
    /// The grid of the property editor: one <see cref="PropertyItem" /> a property of the selected object, in
    /// categories, each with the editing control that the type editor registered for its type makes.
    /// </summary>
    public class PropertyGrid : Control
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(PropertyGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedPropertyItemProperty = DependencyProperty.Register(
            nameof(SelectedPropertyItem), typeof(PropertyItem), typeof(PropertyGrid),
            new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).SelectedPropertyItemChanged?.Invoke(d, e)));

        static PropertyGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyGrid), new FrameworkPropertyMetadata(typeof(PropertyGrid)));
        }

        /// <summary>
        /// Raised with the old and the new item when another row is selected.
        /// </summary>
        public event PropertyChangedCallback SelectedPropertyItemChanged;

        /// <summary>
        /// Raised with false when the rows are being rebuilt and with true once they stand.
        /// </summary>
        public event EventHandler<bool> PropertyCollectionInitializedChanged;

        public object SelectedObject
        {
            get => GetValue(SelectedObjectProperty);
            set => SetValue(SelectedObjectProperty, value);
        }

        public PropertyItem SelectedPropertyItem
        {
            get => (PropertyItem)GetValue(SelectedPropertyItemProperty);
            set => SetValue(SelectedPropertyItemProperty, value);
        }

        public CustomEditorCollection CustomEditorCollection { get; set; } = new CustomEditorCollection();

        /// <summary>
        /// The categories (<see cref="PropertyCategoryViewItemCollection" />) with their rows.
        /// </summary>
        public ObservableCollection<object> Properties { get; } = new ObservableCollection<object>();

        /// <summary>
        /// Rebuilds the rows from the selected object.
        /// </summary>
        public void RefreshPropertyGrid()
        {
            PropertyCollectionInitializedChanged?.Invoke(this, false);
            foreach (var item in Properties.OfType<PropertyCategoryViewItemCollection>().SelectMany(c => c.Properties).OfType<PropertyItem>())
            {
                item.DetachEditor();
            }
            Properties.Clear();
            SelectedPropertyItem = null;

            var source = SelectedObject;
            if (source != null)
            {
                var infos = source is ICustomPropertyProvider provider
                    ? provider.GetCustomProperties()
                    : source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                var items = infos.Select(info => new PropertyItem(source, info)).OrderBy(item => item.Order).ToList();
                foreach (var group in items.GroupBy(item => item.Category))
                {
                    var category = new PropertyCategoryViewItemCollection(group.Key, source as IHasCategories,
                        group.First().IsCategoryExpanded);
                    foreach (var item in group)
                    {
                        item.CreateEditor(CustomEditorCollection?.FindEditor(item.PropertyType)?.Editor);
                        category.Properties.Add(item);
                    }
                    Properties.Add(category);
                }
            }

            PropertyCollectionInitializedChanged?.Invoke(this, true);
        }
    }

    /// <summary>
    /// One category of the property grid and its rows.
    /// </summary>
    public class PropertyCategoryViewItemCollection
    {
        private readonly IHasCategories _states;
        private readonly bool _defaultIsExpanded;

        public PropertyCategoryViewItemCollection(string name, IHasCategories states, bool defaultIsExpanded)
        {
            Name = name;
            _states = states;
            _defaultIsExpanded = defaultIsExpanded;
        }

        public string Name { get; }

        /// <summary>
        /// The state the user gave the category while the object is shown, else the state its definition gives.
        /// </summary>
        public bool IsExpanded
        {
            get => _states?.GetCategoryIsExpanded(Name) ?? _defaultIsExpanded;
            set => _states?.SetCategoryIsExpanded(Name, value);
        }

        public ObservableCollection<object> Properties { get; } = new ObservableCollection<object>();
    }
}
