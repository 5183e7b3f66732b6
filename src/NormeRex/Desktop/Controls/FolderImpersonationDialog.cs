/*
 * Shows the impersonation configuration dialog modally for a folder path and its settings.
 * ShowDialog resolves a new view model and window from the container and loads FolderPath and
 * ImpersonationSettings into the view model. It copies both values back only when the window
 * closes with a true result.
 */
using System;
using System.Windows;
using App.Helpers;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Controls
{
    public class FolderImpersonationDialog
    {
        private readonly IDependencyContainer _container;
        private string _folderPath;
        private ImpersonationSettings _impersonationSettings;

        public FolderImpersonationDialog(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            _container = container;
        }

        public string FolderPath
        {
            get => _folderPath;
            set => _folderPath = value;
        }

        public ImpersonationSettings ImpersonationSettings
        {
            get => _impersonationSettings;
            set => _impersonationSettings = value;
        }

        public bool? ShowDialog(Window owner)
        {
            var viewModel = _container.Resolve<ImpersonationConfigurationViewModel>();
            var dialog = _container.Resolve<ImpersonationConfigurationWindow>();

            // LoadSettings throws if ImpersonationSettings is still null, so it must be set before
            // ShowDialog is called.
            viewModel.LoadSettings(this.FolderPath, this.ImpersonationSettings);

            dialog.Owner = owner;
            dialog.DataContext = viewModel;
            var result = dialog.ShowDialog();

            // A false result and a null result both become false, and both properties are left
            // unchanged.
            if (result != true)
            {
                return false;
            }

            this.FolderPath = viewModel.TargetPath;
            this.ImpersonationSettings = viewModel.GetSettings();

            return true;
        }
    }
}
