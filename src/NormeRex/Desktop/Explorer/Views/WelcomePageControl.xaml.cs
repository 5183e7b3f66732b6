/*
 * Welcome page whose hyperlink resolves the protocol request dialog from the dependency container
 * and shows it modally, owned by the window hosting the page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Explorer.Views
{
    public partial class WelcomePageControl : UserControl
    {
        private readonly IDependencyContainer container;

        public WelcomePageControl(IDependencyContainer container)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
            this.InitializeComponent();
        }

        private IDependencyContainer Container => this.container;

        private void OnRequestAssayProtocolHyperlinkClick(object sender, RoutedEventArgs e)
        {
            Window window = this.Container.Resolve<RequestProtocolWindow>();
            // Making the hosting window the owner keeps the dialog above that window while it is
            // open.
            window.Owner = Window.GetWindow(this);

            bool? dialogResult = window.ShowDialog();
        }
    }
}
