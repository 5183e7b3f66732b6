/*
 * Builds the property grid's editor collection, pairing each editor control with the one property
 * type it handles: bool, Brush, int, double, string, SelectableItem, IEnumerable<SelectableItem>
 * and the custom class marker type. Every GetEditors call creates new editor instances, so
 * collections returned by separate calls share no editors.
 */
using NormeRex.Desktop.Controls.Editors;
using NormeRex.PlugIns.PropertyGrid;
using System.Collections.Generic;
using System.Windows.Media;

namespace NormeRex.Desktop.Controls
{
    internal class EditorCollectionProvider : IEditorCollectionProvider
    {
        /// <summary>
        /// Holds no state; editors are created per call in GetEditors.
        /// </summary>
        public EditorCollectionProvider()
        {
        }

        /// <summary>
        /// Entries are added in a fixed order, and each factory sets HasPropertyType so the entry
        /// is tied to the exact PropertyType it names.
        /// </summary>
        public CustomEditorCollection GetEditors()
        {
            var editors = new CustomEditorCollection();
            editors.Add(GetBooleanEditor());
            editors.Add(GetBrushEditor());
            editors.Add(GetIntegerEditor());
            editors.Add(GetFloatingEditor());
            editors.Add(GetTextEditor());
            editors.Add(GetSelectableEditor());
            editors.Add(GetMultiSelectableEditor());
            editors.Add(GetCustomTypeEditor());
            return editors;
        }

        private static CustomEditor GetBooleanEditor() =>
            new CustomEditor
            {
                Editor = new AdvancedBooleanEditor(),
                HasPropertyType = true,
                PropertyType = typeof(bool),
            };

        /// <summary>
        /// Properties typed as the CustomClassEditorMarker type get the CustomControlEditor.
        /// </summary>
        private static CustomEditor GetCustomTypeEditor() =>
            new CustomEditor
            {
                Editor = new CustomControlEditor(),
                HasPropertyType = true,
                PropertyType = typeof(Core.CustomClassEditorMarker),
            };

        /// <summary>
        /// Keyed on the interface type IEnumerable&lt;SelectableItem&gt;, separate from the single
        /// SelectableItem entry.
        /// </summary>
        private static CustomEditor GetMultiSelectableEditor() =>
            new CustomEditor
            {
                Editor = new MultiSelectableTypeEditor(),
                HasPropertyType = true,
                PropertyType = typeof(IEnumerable<SelectableItem>),
            };

        private static CustomEditor GetTextEditor() =>
            new CustomEditor
            {
                Editor = new AdvancedStringEditor(),
                HasPropertyType = true,
                PropertyType = typeof(string),
            };

        private static CustomEditor GetFloatingEditor() =>
            new CustomEditor
            {
                Editor = new LimitedDoubleEditor(),
                HasPropertyType = true,
                PropertyType = typeof(double),
            };

        private static CustomEditor GetIntegerEditor() =>
            new CustomEditor
            {
                Editor = new LimitedIntegerEditor(),
                HasPropertyType = true,
                PropertyType = typeof(int),
            };

        /// <summary>
        /// Keyed on the base Brush type rather than on a concrete brush class.
        /// </summary>
        private static CustomEditor GetBrushEditor() =>
            new CustomEditor
            {
                Editor = new SolidColorBrushEditor(),
                HasPropertyType = true,
                PropertyType = typeof(Brush),
            };

        private static CustomEditor GetSelectableEditor() =>
            new CustomEditor
            {
                Editor = new SelectableTypeEditor(),
                HasPropertyType = true,
                PropertyType = typeof(SelectableItem),
            };
    }
}
