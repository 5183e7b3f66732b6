/*
 * Picks the data template for each entry in a recent-items list by checking the entry's runtime
 * type. Recent assemblies, separators and the manage button each map to their own template, which
 * is set through a matching property, usually from markup.
 */
namespace NormeRex.Scripting.Ui {
    public class RecentItemTemplateSelector : System.Windows.Controls.DataTemplateSelector {
        
        private System.Windows.DataTemplate assemblyTemplate;
        
        private System.Windows.DataTemplate separatorTemplate;
        
        private System.Windows.DataTemplate manageTemplate;

        public RecentItemTemplateSelector() {
        }
        
        /// <summary>
        /// A template left unset stays null, so entries of that kind get no template from this
        /// selector.
        /// </summary>
        public System.Windows.DataTemplate AssemblyTemplate {
            get {
                return this.assemblyTemplate;
            }
            set {
                this.assemblyTemplate = value;
            }
        }
        
        public System.Windows.DataTemplate SeparatorTemplate {
            get {
                return this.separatorTemplate;
            }
            set {
                this.separatorTemplate = value;
            }
        }
        
        public System.Windows.DataTemplate ManageTemplate {
            get {
                return this.manageTemplate;
            }
            set {
                this.manageTemplate = value;
            }
        }

        /// <summary>
        /// The type checks run in order and the first match wins. Any other item, including null,
        /// falls through to return null.
        /// </summary>
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container) {
            if (((item as NormeRex.Scripting.Ui.ViewModels.RecentAssemblyViewModel) != null)) {
                return this.AssemblyTemplate;
            }
            if (((item as NormeRex.Scripting.Ui.ViewModels.SeparatorViewModel) != null)) {
                return this.SeparatorTemplate;
            }
            if (((item as NormeRex.Scripting.Ui.ViewModels.ManageButtonViewModel) != null)) {
                return this.ManageTemplate;
            }
            return null;
        }
    }
}
