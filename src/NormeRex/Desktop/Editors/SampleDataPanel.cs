/*
 * Shows a string-bound sample data series in a table editor, deserializing the bound string into
 * the right column on load and serializing that column back on save.
 */
using System.Windows;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Editors
{
    public class SampleDataPanel : SeriesPanelBase<IBindingSource<string>>
    {
        static SampleDataPanel()
        {
            // Points the default style key at this type so WPF looks up this control's own style
            // instead of the base class's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SampleDataPanel), new FrameworkPropertyMetadata(typeof(SampleDataPanel)));
        }

        public SampleDataPanel() { }

        protected override void LoadBoundValues()
        {
            if (BindingSource == null) return;

            var data = DeserializeSampleData(BindingSource.Value);
            _tableEditor.SetRightColumnData(data, false, false);
        }

        protected override void SaveBoundValues()
        {
            if (BindingSource == null) return;

            BindingSource.Value = SerializeSampleData(_tableEditor.GetRightColumnData());
        }
    }
}
