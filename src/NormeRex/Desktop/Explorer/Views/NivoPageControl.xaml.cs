/*
 * Builds its layout from XAML, then sets its data context to a NivoStepViewModel taken from the
 * supplied dependency container; it has no other logic.
 */
using NormeRex.Desktop.Explorer.ViewModels;
using NormeRex.PlugIns;
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Explorer.Views
{
    /// <summary>
    /// Interaction logic for NivoPageControl.xaml
    /// </summary>
    public partial class NivoPageControl : UserControl
    {
        public NivoPageControl(IDependencyContainer container)
        {
            this.InitializeComponent();
            DataContext = container.Resolve<NivoStepViewModel>();
        }
    }
}
