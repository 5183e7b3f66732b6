/*
 * Picks the preview DataTemplate from the runtime type of the bound preview view model; each
 * template is set as a property, usually from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using App.PackageSignatures;
using NormeRex.Desktop.Explorer.ViewModels;

namespace NormeRex.Desktop.Explorer.Views
{
    public class AssayPreviewTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EmptyPreviewTemplate { get; set; }
        public DataTemplate BrowserPreviewTemplate { get; set; }
        public DataTemplate RemoteProtocolPreviewTemplate { get; set; }
        public DataTemplate LocalProtocolPreviewTemplate { get; set; }
        public DataTemplate LocalResultsPreviewTemplate { get; set; }
        public DataTemplate PdfReportPreviewTemplate { get; set; }
        public DataTemplate XlsxReportPreviewTemplate { get; set; }
        public DataTemplate SampleLayoutPreviewTemplate { get; set; }
        public DataTemplate SimpleTextPreviewTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Checks run in order and the first match wins, so if a type derives from one tested
            // later, the earlier test decides.
            if (item as BrowserPreviewViewModel != null) return BrowserPreviewTemplate;
            if (item as RemoteProtocolPreviewViewModel != null) return RemoteProtocolPreviewTemplate;
            if (item as LocalProtocolPreviewViewModel != null) return LocalProtocolPreviewTemplate;
            if (item as LocalResultsPreviewViewModel != null) return LocalResultsPreviewTemplate;
            if (item as PdfReportPreviewViewModel != null) return PdfReportPreviewTemplate;
            if (item as XlsxReportPreviewViewModel != null) return XlsxReportPreviewTemplate;
            if (item as SampleLayoutPreviewViewModel != null) return SampleLayoutPreviewTemplate;
            if (item as LocalAssayPreviewViewModel != null) return SimpleTextPreviewTemplate;
            // Null or unrecognized items get the empty preview.
            return EmptyPreviewTemplate;
        }
    }
}
