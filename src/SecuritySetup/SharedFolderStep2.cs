/*
 * Same base step as PrivateFolderStep but with true as its flag. Before moving to
 * SharedFolderStep, it marks the data folder as protected.
 */
using System.Windows;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.Security.Data.Helpers;

namespace SecuritySetup
{
	internal class SharedFolderStep2
		: AuthenticationContextStepViewModel
	{
		public SharedFolderStep2(IDependencyContainer container) : base(container, true)
		{
		}


		protected override WizardStepViewModelBase CreateNextStep()
		{
			// An empty path, or one for which IsUserDefault() returns true, is replaced by
			// SecurityPaths.DefaultSharedAssayDataFolder.
			if (Str.E(Configuration.DataFolder.Path) || Configuration.DataFolder.IsUserDefault())
			{
				Configuration.DataFolder.Path = SecurityPaths.DefaultSharedAssayDataFolder;
			}
			Configuration.DataFolder.IsProtected = true;
			return StepFactory.Create<SharedFolderStep>();
		}
	}
}
