using System;
using NormeRex.Desktop.Controls.Helpers;

namespace NormeRex.Desktop.Controls.Editors
{
    /// <summary>
    /// Registers a type editor with the property grid for the properties of one type.
    /// </summary>
    public class CustomEditor
    {
        public ITypeEditor Editor { get; set; }

        public bool HasPropertyType { get; set; }

        public Type PropertyType { get; set; }
    }
}
