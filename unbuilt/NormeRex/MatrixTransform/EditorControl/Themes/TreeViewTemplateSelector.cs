/*
 * Picks a tree view template by item type: sections get the hierarchical template, actions the
 * action template, summarized items the plain one, and anything else null.
 */
using System.Windows;
using System.Windows.Controls;
using NormeRex.MatrixTransform.EditorControl.ViewModels;

namespace NormeRex.MatrixTransform.EditorControl.Themes {
    public class TreeViewTemplateSelector : DataTemplateSelector {
        public DataTemplate HierarchicalDataTemplate { get; set; }
        public DataTemplate DataTemplate { get; set; }
        public DataTemplate ActionDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // Checks run in order, so an item matching several types gets the first match.
            if (item is SectionViewModelBase) return HierarchicalDataTemplate;
            if (item is ActionViewModel) return ActionDataTemplate;
            if (item is SummarizedItem) return DataTemplate;
            return null;
        }
    }
}
