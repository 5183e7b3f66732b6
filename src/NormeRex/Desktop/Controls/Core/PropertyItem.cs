using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using NormeRex.Desktop.Controls.Helpers;

namespace NormeRex.Desktop.Controls.Core
{
    /// <summary>
    /// One row of the <see cref="PropertyGrid" />: a property of the selected object and its editing control.
    /// Category and display name may carry more, ';'-separated ("General;True", "Width;3;Bold").
    /// </summary>
    public class PropertyItem : IPropertyItem, INotifyPropertyChanged
    {
        private ITypeEditor _typeEditor;

        public PropertyItem(object selectedObject, PropertyInfo propertyInformation)
        {
            SelectedObject = selectedObject;
            PropertyInformation = propertyInformation ?? throw new ArgumentNullException(nameof(propertyInformation));

            var category = Attribute<CategoryAttribute>()?.Category?.Split(';') ?? new string[0];
            Category = category.Length > 0 && category[0].Length > 0 ? category[0] : "Misc";
            IsCategoryExpanded = category.Length < 2 || !bool.TryParse(category[1], out var expanded) || expanded;

            var displayName = Attribute<DisplayNameAttribute>()?.DisplayName?.Split(';') ?? new string[0];
            DisplayName = displayName.Length > 0 && displayName[0].Length > 0 ? displayName[0] : propertyInformation.Name;
            Order = displayName.Length > 1 && int.TryParse(displayName[1], out var order) ? order : 0;
            Description = Attribute<DescriptionAttribute>()?.Description;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name => PropertyInformation.Name;

        public string DisplayName { get; }

        public string Category { get; }

        public bool IsCategoryExpanded { get; }

        public int Order { get; }

        public string Description { get; }

        public Type PropertyType => PropertyInformation.PropertyType;

        public object SelectedObject { get; }

        public PropertyInfo PropertyInformation { get; }

        public object Value
        {
            get => PropertyInformation.GetValue(SelectedObject, null);
            set
            {
                PropertyInformation.SetValue(SelectedObject, value, null);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        /// <summary>
        /// The control the type editor made for this row, or null where no editor is registered for its type.
        /// </summary>
        public DependencyObject PropertyEditor { get; private set; }

        internal void CreateEditor(ITypeEditor typeEditor)
        {
            _typeEditor = typeEditor;
            if (typeEditor == null)
            {
                return;
            }
            PropertyEditor = typeEditor.Create(this);
            typeEditor.Attach(PropertyEditor, this);
        }

        internal void DetachEditor()
        {
            _typeEditor?.Detach(PropertyEditor);
        }

        private T Attribute<T>() where T : Attribute
        {
            return PropertyInformation.GetCustomAttributes(typeof(T), true).OfType<T>().FirstOrDefault();
        }
    }
}
