/*
 * Picks the display template for an editor item in a WPF view. It tests the item against a fixed
 * chain of cast helpers, and the first helper that returns non-null selects one of the template
 * properties. An item that no helper matches gets the shared DataTemplateHolder.PageTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace App
{
    class ActionTemplateSelector : DataTemplateSelector
    {
        #region Properties

        /// <summary>
        /// Nothing here gives these properties a value, so each must be assigned before use. If one
        /// is left unset, SelectTemplate returns null for items that reach its branch.
        /// </summary>
        public DataTemplate ProtocolTemplate { get; set; }
        public DataTemplate ImportRawTemplate { get; set; }
        public DataTemplate ImportSampleIdsTemplate { get; set; }
        public DataTemplate ImportContainersIdsTemplate { get; set; }
        public DataTemplate ImportFieldTemplate { get; set; }
        public DataTemplate ImportTweaksTemplate { get; set; }
        public DataTemplate TabIndexTemplate { get; set; }
        public DataTemplate CalculateTemplate { get; set; }
        public DataTemplate ExportTemplate { get; set; }
        public DataTemplate PrintTemplate { get; set; }
        public DataTemplate AutoLogInTemplate { get; set; }
        public DataTemplate NoWindowTemplate { get; set; }
        public DataTemplate ExitTemplate { get; set; }

        #endregion

        #region DataTemplateSelector Override Methods

        /// <summary>
        /// The checks run from top to bottom and stop at the first non-null cast. If an item
        /// satisfies two helpers, it gets the template of the earlier one, so reordering the
        /// branches can change which template is shown. The container argument is not used, so the
        /// choice depends on the item alone.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Only null or non-null from each helper matters here, because the cast result itself
            // is thrown away.
            if (ProtocolEditorCast.AsProtocolEditor(item) != null)
                return ProtocolTemplate;
            else if (ImportRawEditorCast.AsImportRawEditor(item) != null)
                return ImportRawTemplate;
            else if (ImportSampleIdsParameterEditorCast.AsImportSampleIdsParameterEditor(item) != null)
                return ImportSampleIdsTemplate;
            else if (ImportContainersIdsParameterEditorCast.AsImportContainersIdsParameterEditor(item) != null)
                return ImportContainersIdsTemplate;
            else if (ImportFieldEditorCast.AsImportFieldEditor(item) != null)
                return ImportFieldTemplate;
            else if (ImportTweaksEditorCast.AsImportTweaksEditor(item) != null)
                return ImportTweaksTemplate;
            else if (TabIndexEditorCast.AsTabIndexEditor(item) != null)
                return TabIndexTemplate;
            else if (CalculateEditorCast.AsCalculateEditor(item) != null)
                return CalculateTemplate;
            else if (ExportParameterEditorCast.AsExportParameterEditor(item) != null)
                return ExportTemplate;
            else if (PrintParameterEditorCast.AsPrintParameterEditor(item) != null)
                return PrintTemplate;
            else if (AutoLogInParameterEditorCast.AsAutoLogInParameterEditor(item) != null)
                return AutoLogInTemplate;
            else if (NoWindowEditorCast.AsNoWindowEditor(item) != null)
                return NoWindowTemplate;
            else if (ExitEditorCast.AsExitEditor(item) != null)
                return ExitTemplate;
            else
                return DataTemplateHolder.PageTemplate;
        }

        #endregion
    }
}
