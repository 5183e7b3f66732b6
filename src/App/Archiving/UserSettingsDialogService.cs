/*
 * Shows the user-details dialog for adding or editing user settings and returns the result. Both
 * public methods go through AddOrEdit, which takes a fresh window and UserEditorViewModel from the
 * container. It gives the view model the names already in use, optionally prefills it from
 * existing settings, and shows the window modally. Settings are built from the view model only
 * when the dialog returns true; a cancelled dialog gives null.
 */
using System;
using System.Collections.Generic;
using NormeRex.PlugIns;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace App.Archiving
{
    internal class UserSettingsDialogService
    {
        #region Fields

        private readonly IDependencyContainer _container;

        #endregion
        #region Constructors

        public UserSettingsDialogService(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            _container = container;
        }

        #endregion
        #region Private Members

        private IDependencyContainer Container
        {
            get
            {
                return _container;
            }
        }

        #endregion
        #region Public Methods

        public UserSettings GetUserSettings(IEnumerable<string> userNames)
        {
            return AddOrEdit(userNames, null);
        }

        public UserSettings GetUserSettingsWithUpdate(IEnumerable<string> userNames, IUserSettings editUserSettings)
        {
            return AddOrEdit(userNames,
                (item) =>
                {
                    item.Populate(editUserSettings);
                });
        }
        #endregion
        /// <summary>
        /// setUserSettings runs before the view model becomes the DataContext, so the prefilled
        /// values are already there when the bindings first read them.
        /// </summary>
        private UserSettings AddOrEdit(IEnumerable<string> userNames, Action<UserEditorViewModel> setUserSettings)
        {
            UserDetailsWindow view = Container.Resolve<UserDetailsWindow>();
            UserEditorViewModel viewModel = Container.Resolve<UserEditorViewModel>();
            viewModel.UsedNames = userNames;
            if (setUserSettings != null)
            {
                setUserSettings(viewModel);
            }
            view.DataContext = viewModel;

            // ShowDialog returns bool?; comparing it with true treats both false and null as a
            // cancel, and the caller then gets null.
            if (view.ShowDialog() == true)
            {
                return viewModel.SyncAndBuildSettings();
            }
            return null;
        }
    }
}
