using System.Reflection;

namespace NormeRex.Desktop.Controls.CustomProperties
{
    /// <summary>
    /// An object whose properties the property grid reads from the list it gives, not by reflection.
    /// </summary>
    public interface ICustomPropertyProvider
    {
        PropertyInfo[] GetCustomProperties();

        object GetPropertyValue(string propertyName);

        void SetPropertyValue(string propertyName, object value);
    }

    /// <summary>
    /// A property given by an <see cref="ICustomPropertyProvider" />, with the type text the grid shows.
    /// </summary>
    public interface ICustomProperty
    {
        string PropertyTypeDescription { get; }
    }

    /// <summary>
    /// An object that keeps which of its property categories the user has expanded.
    /// </summary>
    public interface IHasCategories
    {
        bool? GetCategoryIsExpanded(string category);

        void SetCategoryIsExpanded(string category, bool isExpanded);
    }
}
