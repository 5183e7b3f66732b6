/*
 * Builds the setup wizard window. It resolves the window and a wizard view model from the
 * container and starts the view model at the security options step. It then binds the view model
 * as the window's data context and makes the window the App's main window before returning it.
 */
using System;
using System.Windows;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security.SetupWizard;
using NormeRex.PlugIns;
namespace SecuritySetup
{
internal class SetupWindowFactory
{
private readonly NormeRex.PlugIns.IDependencyContainer container;

public SetupWindowFactory(NormeRex.PlugIns.IDependencyContainer container)
{
if (container == null)
{
throw new ArgumentNullException(nameof(container));
}
this.container = container;
}

private NormeRex.PlugIns.IDependencyContainer Container
{
get
{
return container;
}
}

public System.Windows.Window CreateWindow()
{
NormeRex.Desktop.Security.SetupWizard.SecuritySetupWizard window = Container.Resolve<NormeRex.Desktop.Security.SetupWizard.SecuritySetupWizard>();
NormeRex.Desktop.Dialogs.WizardViewModel viewModel = Container.Resolve<NormeRex.Desktop.Dialogs.WizardViewModel>();
viewModel.Init(Container.Resolve<SecurityOptionsStep>());

window.DataContext = viewModel;
Container.Resolve<NormeRex.Desktop.Security.SetupWizard.App>().MainWindow = window; return window;
}
}
}
