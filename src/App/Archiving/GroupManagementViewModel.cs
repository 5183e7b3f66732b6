namespace App.Archiving
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using NormeRex.PlugIns;
    using NormeRex.Security.Data.Models;
    using NormeRex.Security.SecurityManagement.Transactions;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;

    /// <summary>
    ///   Provides the view model for authorisation settings.
    /// </summary>
    internal class GroupManagementViewModel : ViewModelBase
    {
        /// <summary>
        ///   The underlying dependency container.
        /// </summary>
        private readonly NormeRex.PlugIns.IDependencyContainer container;

        /// <summary>
        ///   The underlying group management service.
        /// </summary>
        private readonly TransactionGroupManagement groupManagement;

        /// <summary>
        ///   The underlying command for triggering the add command.
        /// </summary>
        private readonly RelayCommand addCommand;

        /// <summary>
        ///   The undelying command for triggering the add duplicate command.
        /// </summary>
        private readonly RelayCommand addDuplicateCommand;

        /// <summary>
        ///   The underlying command for triggering the edit command.
        /// </summary>
        private readonly RelayCommand editCommand;

        /// <summary>
        ///   The underlying command for triggering the remove command.
        /// </summary>
        private readonly RelayCommand removeCommand;

        /// <summary>
        ///   The underlying list of user groups.
        /// </summary>
        private readonly ObservableCollection<AuthorisationGroupViewModel> groups =
            new ObservableCollection<AuthorisationGroupViewModel>();

        /// <summary>
        ///   The underlying selected group index.
        /// </summary>
        private int selectedGroupIndex;

        /// <summary>
        ///   Initializes a new instance of the <see cref="GroupManagementViewModel" /> class.
        /// </summary>
        /// <param name="container">
        ///   The underlying dependency container.
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        ///   The <i>container</i> is <b>null</b>.
        /// </exception>
        public GroupManagementViewModel(IDependencyContainer container) {
            if (container == null) {
                throw new ArgumentNullException(nameof(container));
            }

            this.container = container;
            // Resolved once here, so every group view model and all add, edit and remove calls
            // share this one service instance and its pending changes.
            groupManagement = Container.Resolve<TransactionGroupManagement>();
            addCommand = new RelayCommand(ExecuteAdd);
            // These commands share IsGroupSelected, so they are only enabled while the index is
            // inside the list; add needs no selection.
            addDuplicateCommand = new RelayCommand(ExecuteAddDuplicate, IsGroupSelected);
            editCommand = new RelayCommand(ExecuteEdit, IsGroupSelected);
            removeCommand = new RelayCommand(ExecuteRemove, IsGroupSelected);
            // Loaded in the constructor, so the list is filled before any view binds to it; the
            // selected index stays at its default of 0.
            LoadGroups();
        }

        /// <summary>
        ///   Validates and commits all changes.
        /// </summary>
        /// <returns>The validation result, or <b>null</b> if valid.</returns>
        public string Save() {
            // Commit is only reached when Validate returns null; any message is handed back to the
            // caller and nothing is committed.
            string validationResult = GroupManagement.Validate();

            if (validationResult != null) {
                return validationResult;
            }

            GroupManagement.Commit();
            return null;
        }

        /// <summary>
        ///   Resets all changes.
        /// </summary>
        public void Reset() {
            GroupManagement.Reset();
        }

        /// <summary>
        ///   Gets the underlying dependency container.
        /// </summary>
        /// <value>
        ///   The underlying container.
        /// </value>
        private IDependencyContainer Container {
            get {
                return container;
            }
        }

        /// <summary>
        ///   Gets the underlying group management service.
        /// </summary>
        /// <value>
        ///   The underlying group management service.
        /// </value>
        private TransactionGroupManagement GroupManagement {
            get {
                return groupManagement;
            }
        }

        /// <summary>
        ///   Gets the command for triggering the add command.
        /// </summary>
        /// <value>
        ///   The command for triggering the add command.
        /// </value>
        public RelayCommand AddCommand {
            get {
                return addCommand;
            }
        }

        /// <summary>
        ///   Gets the command for triggering the add duplicate command.
        /// </summary>
        /// <value>
        ///   The command for triggering the add duplicate command.
        /// </value>
        public RelayCommand AddDuplicateCommand {
            get {
                return addDuplicateCommand;
            }
        }

        /// <summary>
        ///   Gets the command for triggering the edit command.
        /// </summary>
        /// <value>
        ///   The command for triggering the edit command.
        /// </value>
        public RelayCommand EditCommand {
            get {
                return editCommand;
            }
        }

        /// <summary>
        ///   Gets the command for triggering the remove command.
        /// </summary>
        /// <value>
        ///   The command for triggering the remove command.
        /// </value>
        public RelayCommand RemoveCommand {
            get {
                return removeCommand;
            }
        }

        /// <summary>
        ///   Gets the underlying list of user groups.
        /// </summary>
        /// <value>
        ///   The underlying list of user groups.
        /// </value>
        public IEnumerable<AuthorisationGroupViewModel> Groups {
            get {
                return groups;
            }
        }

        /// <summary>
        ///   Gets or sets the index of the selected group.
        /// </summary>
        /// <value>
        ///   The index of the selected group.
        /// </value>
        public int SelectedGroupIndex {
            get {
                return selectedGroupIndex;
            }

            set {
                // Setting the same index raises nothing; otherwise both properties are raised
                // because SelectedGroup is derived from the index.
                if (selectedGroupIndex == value) {
                    return;
                }

                selectedGroupIndex = value;
                RaisePropertyChanged("SelectedGroupIndex");
                RaisePropertyChanged("SelectedGroup");
            }
        }

        /// <summary>
        ///   Gets the selected group.
        /// </summary>
        /// <value>
        ///   The selected group.
        /// </value>
        public AuthorisationGroupViewModel SelectedGroup {
            get {
                // Guards against an index of -1 or one left past the end after the list shrinks,
                // returning null instead of throwing.
                if (!IsGroupSelected()) {
                    return null;
                }

                return groups[SelectedGroupIndex];
            }
        }

        /// <summary>
        ///   Executes the add user group command.
        /// </summary>
        private void ExecuteAdd() {
            AuthorisationGroup group = GroupManagement.BuildGroupTemplate();
            AuthorisationGroupViewModel groupViewModel = new AuthorisationGroupViewModel(group, GroupManagement);
            EditGroupWindow setupDialog = Container.Resolve<EditGroupWindow>();
            setupDialog.Title = "Add User Group";
            setupDialog.DataContext = groupViewModel;

            // ShowDialog returns a nullable bool, and a null result counts as cancel.
            if (setupDialog.ShowDialog().GetValueOrDefault()) {
                groupViewModel.ApplyChanges();
                group = groupViewModel.ToAuthorisationGroup();
                // The group is only registered with the service after the user confirms; a
                // cancelled dialog leaves no trace because nothing was added.
                GroupManagement.CreateAuthorisationGroup(group);
                groups.Add(groupViewModel);
                // The new group is appended, so selecting the last index selects it and raises
                // SelectedGroup for the view.
                SelectedGroupIndex = groups.Count - 1;
            }
        }

        /// <summary>
        ///   Executes the add duplicate user group command.
        /// </summary>
        private void ExecuteAddDuplicate() {
            EditGroupWindow setupDialog = Container.Resolve<EditGroupWindow>();
            setupDialog.Title = "Duplicate User Group";

            // Set up User Group
            AuthorisationGroup group = GroupManagement.BuildGroupTemplate();
            // The name is copied as well, so the duplicate starts with the same name as the source
            // and only passes Validate once the user renames it in the dialog.
            CopyFromTemplate(SelectedGroup.ToAuthorisationGroup(), group);

            AuthorisationGroupViewModel groupViewModel =
                new AuthorisationGroupViewModel(group, GroupManagement);

            setupDialog.DataContext = groupViewModel;

            if (setupDialog.ShowDialog().GetValueOrDefault()) {
                groupViewModel.ApplyChanges();
                GroupManagement.CreateAuthorisationGroup(groupViewModel.ToAuthorisationGroup());
                groups.Add(groupViewModel);
                SelectedGroupIndex = groups.Count - 1;
            }
        }

        /// <summary>
        ///   Executes the edit user group command.
        /// </summary>
        private void ExecuteEdit() {
            // Set up User Group
            Window setupDialog = Container.Resolve<EditGroupWindow>();
            setupDialog.DataContext = SelectedGroup;

            // A cancelled dialog has edited the live SelectedGroup through data binding, so its
            // fields are rolled back to the entity values rather than the view model being thrown
            // away.
            if (!setupDialog.ShowDialog().GetValueOrDefault()) {
                SelectedGroup.RevertChanges();
                return;
            }

            // ToAuthorisationGroup on the next line also calls ApplyChanges, so the entity is
            // written twice; both passes copy the same view model state.
            SelectedGroup.ApplyChanges();
            GroupManagement.UpdateAuthorisationGroup(SelectedGroup.ToAuthorisationGroup());
        }

        /// <summary>
        ///   Executes the remove user group command.
        /// </summary>
        private void ExecuteRemove() {
            // Confirm Removal
            if (MessageBox.Show("Are you sure you want to completely remove this group?", "Security Management", MessageBoxButton.YesNo,
                    MessageBoxImage.Exclamation) == MessageBoxResult.Yes) {
                // Remove Group
                GroupManagement.RemoveAuthorisationGroup(SelectedGroup.Name);
                // SelectedGroup is read again after the service call, so the index must still
                // point at the removed group here; the index is only reset after this line.
                bool removed = groups.Remove(SelectedGroup);
                // After a removal the selection always moves to the first group, or to -1 when the
                // list is empty, which makes IsGroupSelected false and disables duplicate, edit
                // and remove.
                SelectedGroupIndex = groups.Count > 0 ? 0 : -1;
            }
        }

        /// <summary>
        ///   Sets up a new user group with the properties from a given template.
        /// </summary>
        /// <param name="template">The user group used as a tempalte.</param>
        /// <param name="target">The user group to setup.</param>
        private void CopyFromTemplate(AuthorisationGroup template, AuthorisationGroup target) {
            // we don't want to update the id
            target.Name = template.Name;
            target.Description = template.Description;
            target.SigningRightsProtocol = template.SigningRightsProtocol;
            target.SigningRightsResults = template.SigningRightsResults;

            // Only definitions already on the target are filled; template definitions the new
            // template lacks are ignored, and target definitions with no template match keep their
            // template defaults.
            foreach (AuthorisationDefinition item in target.Definitions) {
                AuthorisationDefinition definition = item;
                AuthorisationDefinition templateDefinition = template.Definitions.FirstOrDefault(candidate => StringEqualityChecker.AreEqual(candidate.Id, definition.Id));

                if (templateDefinition == null) {
                    continue;
                }

                foreach (AuthorisationOperation operation in definition.Operations) {
                    // SingleOrDefault throws if the template definition holds two operations with
                    // the same id, whereas the definition lookup above uses FirstOrDefault and
                    // takes the first match.
                    AuthorisationOperation templateOperation = templateDefinition.Operations.SingleOrDefault(
                        candidate =>
                            StringEqualityChecker.AreEqual(candidate.Id, operation.Id));

                    // An operation with no matching operation in the template is always set to
                    // false; the template's value is only taken when a match exists.
                    operation.Value = templateOperation != null && templateOperation.Value;
                }
            }
        }

        /// <summary>
        ///   Determines whether a user group is selected.
        /// </summary>
        /// <returns>
        ///   A value indicating whether a user group is selected.
        /// </returns>
        private bool IsGroupSelected() {
            // Valid range is 0 to Count - 1; an empty list always yields false.
            return SelectedGroupIndex > -1 && SelectedGroupIndex < groups.Count;
        }

        /// <summary>
        ///   Sets up the view model.
        /// </summary>
        private void LoadGroups() {
            // Details are fetched one call per group title, and lazily, as the loop below
            // enumerates.
            IEnumerable<AuthorisationGroup> availableGroups =
                GroupManagement.GetAvailableAuthorisationGroups().Select(GetGroupDetails);

            foreach (AuthorisationGroup group in availableGroups) {
                AuthorisationGroupViewModel groupViewModel = new AuthorisationGroupViewModel(group, GroupManagement);
                groups.Add(groupViewModel);
            }
        }

        /// <summary>
        ///   Retrieves the details of an authorisation group.
        /// </summary>
        /// <param name="title">The authorisation group for which to retrieve the user group entity.</param>
        /// <returns>
        ///   The user group entity.
        /// </returns>
        private AuthorisationGroup GetGroupDetails(AuthorisationGroupTitle title) {
            return GroupManagement.GetAuthorisationGroupDetails(title.Id);
        }
    }
}
