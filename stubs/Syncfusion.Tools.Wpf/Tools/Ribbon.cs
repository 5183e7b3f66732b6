// Stand-in for Syncfusion's ribbon (Syncfusion.Tools.Wpf, not served): the window, the ribbon with its tabs and its
// backstage, and the ribbon's text box; plain WPF controls that render nothing of their own.
namespace Syncfusion.Windows.Tools.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>A window holding a ribbon.</summary>
    public class RibbonWindow : Window
    {
    }

    /// <summary>The ribbon: its tabs are its items; the backstage is shown in place of them.</summary>
    public class Ribbon : ItemsControl
    {
        /// <summary>The backstage (the application menu's pages).</summary>
        public Backstage BackStage { get; set; }

        /// <summary>Whether the user may customize the quick access toolbar.</summary>
        public bool IsQATCustomizationEnabled { get; set; }

        /// <summary>Whether the backstage is shown.</summary>
        public bool IsBackStageVisible { get; private set; }

        public event EventHandler BackStageOpened;

        /// <summary>Raised before the backstage closes; a handler that cancels keeps it open.</summary>
        public event CancelEventHandler BackStageClosing;

        public event EventHandler BackStageClosed;

        public void ShowBackStage()
        {
            if (IsBackStageVisible)
                return;
            IsBackStageVisible = true;
            BackStageOpened?.Invoke(this, EventArgs.Empty);
        }

        public void HideBackStage()
        {
            if (!IsBackStageVisible)
                return;
            var args = new CancelEventArgs();
            BackStageClosing?.Invoke(this, args);
            if (args.Cancel)
                return;
            IsBackStageVisible = false;
            BackStageClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The toolbar above the ribbon.</summary>
        public QuickAccessToolBar QuickAccessToolBar { get; set; }

        /// <summary>The groups of tabs shown only in a context.</summary>
        public System.Collections.ObjectModel.ObservableCollection<ContextTabGroup> ContextTabGroups { get; } = new System.Collections.ObjectModel.ObservableCollection<ContextTabGroup>();

        /// <summary>The tab shown.</summary>
        public object SelectedItem { get; set; }
    }

    /// <summary>A tab of the ribbon; its bars are its items.</summary>
    public class RibbonTab : ItemsControl
    {
        public string Caption { get; set; }
    }

    /// <summary>The backstage: its pages are tabs.</summary>
    public class Backstage : TabControl
    {
    }

    /// <summary>A page of the backstage.</summary>
    public class BackstageTabItem : TabItem
    {
    }

    /// <summary>A command of the backstage's menu (such as Exit).</summary>
    public class BackStageCommandButton : Button
    {
        public object Header { get; set; }
    }

    /// <summary>A text box on a ribbon bar.</summary>
    public class RibbonTextBox : TextBox
    {
    }
}
