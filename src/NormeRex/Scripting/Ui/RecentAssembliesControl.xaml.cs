namespace NormeRex.Scripting.Ui {
    public class RecentAssembliesControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        private bool contentLoaded;

        public RecentAssembliesControl() {
            this.InitializeComponent();
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if ((this.contentLoaded)) {
                return;
            }
            this.contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/NormeRex;component/recentassembliescontrol.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this.contentLoaded = true;
        }
    }
}
