namespace NormeRex.Scripting.Ui {
    public class AssembliesTabControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        private bool recentAssemblyChecked;

        internal Syncfusion.Windows.Tools.Controls.DropDownMenuItem commonMenuItem;
        private bool contentLoaded;

        public AssembliesTabControl() {
            this.InitializeComponent();
        }
        
        private NormeRex.Scripting.Ui.ViewModels.AssembliesTabViewModel Context {
            get {
                return (NormeRex.Scripting.Ui.ViewModels.AssembliesTabViewModel)this.DataContext;
            }
        }

        private void AddAssembly_OnDropDownClosing(object sender, System.ComponentModel.CancelEventArgs e) {
            if ((this.recentAssemblyChecked)) {
                if ((this.Context != null)) {
                    this.Context.AddRecentAssembliesToProtocol(true);
                    this.recentAssemblyChecked = false;
                }
            }
        }
        
        private void AssemblyItem_OnContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e) {
            NormeRex.Scripting.Ui.ViewModels.AssemblyViewModel k = this.Context.SelectedAssembly;
            e.Handled = (this.Context.IsReadOnly || (((this.Context.DestinationType != NormeRex.Data.Roslyn.EventDestinationType.Local) 
                        || k == null)
                        || ((k.AssemblyType != NormeRex.Scripting.Ui.ViewModels.AssemblyType.File) || !System.IO.File.Exists(k.Path))));
        }
        
        private void AddAssemblies_OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            if ((this.Context != null)) {
                this.Context.CommonMenuItem = this.commonMenuItem;
            }
        }
        
        private void AddAssembliesButton_OnDropDownOpening(object sender, System.ComponentModel.CancelEventArgs e) {
            NormeRex.Scripting.Ui.ViewModels.AssembliesTabViewModel context = this.Context;
            if ((context == null)) {
                return;
            }
            context.ReloadRecentAssembliesMenu();
        }

        private void ListView_OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.Controls.ListView list = (System.Windows.Controls.ListView)sender;
            if (System.Windows.Media.VisualTreeHelper.HitTest(this, e.GetPosition(this)).VisualHit.GetType() == typeof(System.Windows.Controls.ScrollViewer)) {
                list.UnselectAll();
            }
        }

        private void ManageRecentAssembliesButton_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            this.recentAssemblyChecked = false;
            this.Context.AddAssemblyCommand.Execute(NormeRex.Scripting.Ui.ViewModels.AssemblyType.Recent);
        }

        private void RecentAssembly_OnChecked(object sender, System.Windows.RoutedEventArgs e) {
            this.recentAssemblyChecked = true;
        }
        
        private void AssembliesGrid_OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.Controls.DataGrid grid = (System.Windows.Controls.DataGrid)sender;
            if (System.Windows.Media.VisualTreeHelper.HitTest(this, e.GetPosition(this)).VisualHit.GetType() == typeof(System.Windows.Controls.ScrollViewer)) {
                grid.UnselectAll();
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if ((this.contentLoaded)) {
                return;
            }
            this.contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/NormeRex;component/assembliestabcontrol.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 3:
            ((System.Windows.Controls.DataGrid)(target)).PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.AssembliesGrid_OnMouseDown);
            ((System.Windows.Controls.DataGrid)(target)).ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(this.AssemblyItem_OnContextMenuOpening);
            break;
            case 4:
            ((System.Windows.Controls.ListView)(target)).PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.ListView_OnMouseDown);
            break;
            case 5:
            ((System.Windows.FrameworkElement)((Syncfusion.Windows.Tools.Controls.DropDownButtonAdv)(target))).Loaded += new System.Windows.RoutedEventHandler(this.AddAssemblies_OnLoaded);
            ((Syncfusion.Windows.Tools.Controls.DropDownButtonAdv)(target)).DropDownOpening += new System.ComponentModel.CancelEventHandler(this.AddAssembliesButton_OnDropDownOpening);
            ((Syncfusion.Windows.Tools.Controls.DropDownButtonAdv)(target)).DropDownClosing += new System.ComponentModel.CancelEventHandler(this.AddAssembly_OnDropDownClosing);
            break;
            case 6:
            this.commonMenuItem = ((Syncfusion.Windows.Tools.Controls.DropDownMenuItem)(target));
            return;
            default:
            this.contentLoaded = true;
            return;
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.RecentAssembly_OnChecked);
            break;
            case 2:
            ((System.Windows.Controls.Primitives.ButtonBase)((Syncfusion.Windows.Tools.Controls.ButtonAdv)(target))).Click += new System.Windows.RoutedEventHandler(this.ManageRecentAssembliesButton_OnClick);
            break;
            }
        }
    }
}
