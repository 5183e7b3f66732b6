#pragma warning disable 1591

namespace NormeRex.Desktop.Controls {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    using System.Windows.Shell;
    
    
    /// <summary>
    /// Overview
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class Overview : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
		
		internal System.Windows.Controls.RowDefinition resourcesRow;
		
		internal System.Windows.Controls.Image logoImage;
		
		internal System.Windows.Controls.Grid resourcesGrid;

		private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/NormeRex;component/overview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Source\NormeRex.Desktop.Controls.Overview\Overview.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 8 "..\..\..\Source\NormeRex.Desktop.Controls.Overview\Overview.xaml"
            ((NormeRex.Desktop.Controls.Overview)(target)).SizeChanged += new System.Windows.SizeChangedEventHandler(this.OverviewSectionControl_OnSizeChanged);
            
            #line default
            #line hidden
            break;
            case 2:
            this.resourcesRow = ((System.Windows.Controls.RowDefinition)(target));
            break;
            case 3:
            this.logoImage = ((System.Windows.Controls.Image)(target));
            break;
            case 4:
            this.resourcesGrid = ((System.Windows.Controls.Grid)(target));
            
            #line 122 "..\..\..\Source\NormeRex.Desktop.Controls.Overview\Overview.xaml"
            this.resourcesGrid.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.ResourcesGrid_OnIsVisibleChanged);
            
            #line default
            #line hidden
            break;
            default:
            this._contentLoaded = true;
            break;
            }
        }
    }
}

#pragma warning restore 1591
