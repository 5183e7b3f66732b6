/*
 * Main launcher window. It registers itself in the container as IMainWindow while it is being
 * constructed and caps its height to the desktop work area.
 */
using System.Windows;
using System.Windows.Controls;
using NormeRex.Desktop.Controls;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using Microsoft.Win32;
using NormeRex.Desktop.Tools;

namespace NormeRex.Desktop.Analysis.Launcher
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : IMainWindow
    {
        public MainWindow(IDependencyContainer container)
        {
            Container = container;
            Container.RegisterInstance<IMainWindow>(this);
            InitializeComponent();
            
            // The work area excludes the taskbar, so the window cannot grow past the visible
            // screen.
            MaxHeight = SystemParameters.WorkArea.Height;
        }

        public Window Self => this;
    }
}
