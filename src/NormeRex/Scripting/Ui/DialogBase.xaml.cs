namespace NormeRex.Scripting.Ui {
    public class DialogBase : NormeRex.Desktop.Controls.MonitoredWindow, System.Windows.Markup.IComponentConnector {
        
        private bool contentLoaded;

        public DialogBase() {
            this.InitializeComponent();
        }
        
        private void CancelButton_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            base.DialogResult = false;
        }
        
        private void OkButton_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            base.DialogResult = true;
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if ((this.contentLoaded)) {
                return;
            }
            this.contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/NormeRex;component/dialogbase.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            ((System.Windows.Controls.Primitives.ButtonBase)((System.Windows.Controls.Button)(target))).Click += new System.Windows.RoutedEventHandler(this.OkButton_OnClick);
            break;
            case 2:
            ((System.Windows.Controls.Primitives.ButtonBase)((System.Windows.Controls.Button)(target))).Click += new System.Windows.RoutedEventHandler(this.CancelButton_OnClick);
            break;
            default:
            this.contentLoaded = true;
            break;
            }
        }
    }
}
