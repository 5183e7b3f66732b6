/*
 * Keeps a combo box's selection fixed on the first item: each time the items source is replaced or
 * its items change, the selected index is set back to zero, so the closed box keeps showing that
 * first entry. A summary string and a selectable flag are exposed as dependency properties for
 * styles and bindings. The static constructor points the default style key at this type, so the
 * theme style written for it is applied.
 */
namespace NormeRex.Desktop.PropertyEditor.EditorControls
{
    using System.Collections;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;

    [TemplatePart(Name = "MultiSelectCombo", Type = typeof(ComboBox))]
    public class MultiSelectDropDownControl : ComboBox
    {
        public static readonly DependencyProperty SummaryProperty =
            DependencyProperty.Register(nameof(Summary), typeof(string), typeof(MultiSelectDropDownControl), new PropertyMetadata(default(string)));
        public static readonly DependencyProperty CanSelectProperty =
            DependencyProperty.Register(nameof(CanSelect), typeof(bool), typeof(MultiSelectDropDownControl), new PropertyMetadata(default(bool)));

        static MultiSelectDropDownControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiSelectDropDownControl), new FrameworkPropertyMetadata(typeof(MultiSelectDropDownControl)));
        }

        public string Summary
        {
            get { return (string)GetValue(SummaryProperty); }
            set { SetValue(SummaryProperty, value); }
        }

        public bool CanSelect
        {
            get { return (bool)GetValue(CanSelectProperty); }
            set { SetValue(CanSelectProperty, value); }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // The reset runs after the base handler so it applies to the new source, not the old
            // one.
            SelectedIndex = 0;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            SelectedIndex = 0;
        }
    }
}
