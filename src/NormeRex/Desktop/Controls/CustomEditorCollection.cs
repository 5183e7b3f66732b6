using System;
using System.Collections.ObjectModel;
using System.Linq;
using NormeRex.Desktop.Controls.Editors;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// The type editors a property grid uses, one per property type.
    /// </summary>
    public class CustomEditorCollection : Collection<CustomEditor>
    {
        /// <summary>
        /// The editor registered for exactly this property type, or null.
        /// </summary>
        public CustomEditor FindEditor(Type propertyType)
        {
            return this.FirstOrDefault(e => e.HasPropertyType && e.PropertyType == propertyType);
        }
    }
}
