/*
 * Picks the view for a log tab by its runtime type: tree-view tabs get TreeViewTemplate, and
 * plain-text tabs get PlaintTextTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using LogsPanelInternal;

namespace NormeRex.Desktop.Controls.LogsPanel.Controls
{
    public class AnalysisLogsContentTemplateSelector : DataTemplateSelector
    {
        private DataTemplate _treeViewTemplate;
        private DataTemplate _plainTextTemplate;

        public DataTemplate TreeViewTemplate
        {
            get => _treeViewTemplate;
            set => _treeViewTemplate = value;
        }

        public DataTemplate PlaintTextTemplate
        {
            get => _plainTextTemplate;
            set => _plainTextTemplate = value;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Types are checked in this order, and any other item, including null, gets a null
            // template.
            if (item is CalculationLogsTabBase) return TreeViewTemplate;
            if (item is PlainTextLogTabBase) return PlaintTextTemplate;

            return null;
        }
    }
}
