using System;
using System.Reflection;

namespace NormeRex.Desktop.Controls.Helpers
{
    /// <summary>
    /// One row of the property grid as the type editors see it: the property's reflection info, the object
    /// it belongs to and its value.
    /// </summary>
    public interface IPropertyItem
    {
        string Name { get; }

        object Value { get; set; }

        object SelectedObject { get; }

        PropertyInfo PropertyInformation { get; }

        Type PropertyType { get; }
    }
}
