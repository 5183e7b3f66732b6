/*
 * Window whose constructor is the one the container calls, as marked by the injection attribute;
 * it loads its markup and then takes its view model from that container.
 */
using System.Windows;
using NormeRex.Desktop.Nivo.Launcher.ViewModels;
using Unity;

namespace App {
    
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    internal partial class MainWindow2 : System.Windows.Window {
        
        [Unity.InjectionConstructorAttribute()]
        public MainWindow2(Unity.IUnityContainer container) {
            InitializeComponent();
            // The view model comes from the container, so it is built with whatever that container
            // has registered for it.
            this.DataContext = container.Resolve<MainWindowViewModel>();
        }
    }
}
