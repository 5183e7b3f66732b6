/*
 * WPF user control that passes its template settings through to the inner TabControlHost declared
 * in its XAML, so callers can shape tab headers and content without touching the host.
 */
using NormeRex.Desktop.Controls.TabControl;
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Controls.TabControl
{
    public partial class TabControl : UserControl
    {
        public TabControl()
        {
            // Must run before any property below is used, because it creates TabControlHost.
            this.InitializeComponent();
        }

        /// <summary>
        /// Plain CLR wrappers rather than dependency properties, so XAML can assign these values
        /// but cannot bind them.
        /// </summary>
        public DataTemplate TabHeaderTemplate
        {
            get { return this.TabControlHost.ItemTemplate; }
            set { this.TabControlHost.ItemTemplate = value; }
        }

        public DataTemplate TabContentTemplate
        {
            get { return this.TabControlHost.ContentTemplate; }
            set { this.TabControlHost.ContentTemplate = value; }
        }

        /// <summary>
        /// If TabContentTemplate is also set, WPF uses that template and ignores this selector.
        /// </summary>
        public DataTemplateSelector TabContentTemplateSelector
        {
            get { return this.TabControlHost.ContentTemplateSelector; }
            set { this.TabControlHost.ContentTemplateSelector = value; }
        }
    }
}
