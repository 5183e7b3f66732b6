/*
 * Chooses a preview data template from the runtime type of an imported data item. The four
 * template properties are set from outside, usually in XAML, and the selector only returns one of
 * them.
 */
using System.Windows;
using System.Windows.Controls;
using NormeRex.Data;

namespace NormeRex.Desktop.Analysis.Views
{
    public class ImportedDataPreviewTemplateSelector : DataTemplateSelector
    {
        public ImportedDataPreviewTemplateSelector()
        {
        }

        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate MeasurementsTemplate { get; set; }
        public DataTemplate ParamTableTemplate { get; set; }
        public DataTemplate ParamEntryTemplate  { get; set; }

        /// <summary>
        /// Type tests run in order and the first match wins, so an item matching several types gets
        /// the earlier template. A null item or any other type falls through to DefaultTemplate.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item as MeasurementImportData != null)
            {
                return MeasurementsTemplate;
            }
            else if (item as ParamTableImportData != null)
            {
                return ParamTableTemplate;
            }
            else if (item as ParamEntryImportData != null)
            {
                return ParamEntryTemplate;
            }
            else
            {
                return DefaultTemplate;
            }
        }
    }
}
