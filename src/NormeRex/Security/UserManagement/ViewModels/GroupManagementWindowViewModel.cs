/*
 * Drives the group management window. It loads every available authorisation group into view
 * models, and its four commands add, duplicate, edit or remove groups through modal
 * EditGroupWindow dialogs and a TransactionGroupManagement object. Edits made in a dialog reach
 * the transaction only after the dialog returns true, and the transaction itself is finalised by
 * ValidateAndCommit or discarded by Reset. The selected index decides SelectedGroup and whether
 * the duplicate, edit and remove commands can run. Most user actions call resetTimeOutAction
 * first, and each dialog is registered with the optional logout monitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Collections.ObjectModel;
using NormeRex.Security.UserManagement.Transactions;
using NormeRex.PlugIns.Interfaces.Security;
using System.Windows.Interop;

namespace NormeRex.Security.UserManagement.ViewModels
{
    public class GroupManagementWindowViewModel : ViewModelBase
    {
        private readonly TransactionGroupManagement transactionGroupManagement;
        private readonly Action resetTimeOutAction;
        /// <summary>
        /// Holds one view model per group: the loaded groups in load order, followed by any added
        /// ones. SelectedGroupIndex indexes into this collection.
        /// </summary>
        private readonly ObservableCollection<GroupViewModel> groups = new ObservableCollection<GroupViewModel>();
        private readonly ILogOutMonitoring logOutMonitoring;
        /// <summary>
        /// Only the most recently opened edit dialog is kept, so that CloseDialogs can close it.
        /// </summary>
        private EditGroupWindow editGroupWindow;

        /// <summary>
        /// The commands are created before the groups are loaded. logOutMonitoring may be null,
        /// since every use of it is null-conditional.
        /// </summary>
        public GroupManagementWindowViewModel(TransactionGroupManagement groupManagement, Action resetTimeOutAction, ILogOutMonitoring logOutMonitoring)
        {
            AddCommand = new RelayCommand(Add);
            AddDuplicateCommand = new RelayCommand(AddDuplicate, HasSelectedGroup);
            EditCommand = new RelayCommand(Edit, HasSelectedGroup);
            RemoveCommand = new RelayCommand(Remove, HasSelectedGroup);

            transactionGroupManagement = groupManagement;
            this.resetTimeOutAction = resetTimeOutAction;
            this.logOutMonitoring = logOutMonitoring;
            PopoulateGroups();
        }

        /// <summary>
        /// Builds a new group from the transaction's template and shows it in a modal dialog. Only
        /// if the dialog returns true are the edits written into the model, the group registered
        /// with the transaction, appended to the list and selected as the last entry. Otherwise the
        /// template is simply dropped.
        /// </summary>
        private void Add()
        {
            resetTimeOutAction();
            var group = transactionGroupManagement.BuildGroupTemplate();
            var viewModel = new GroupViewModel(group);
            editGroupWindow = new EditGroupWindow(resetTimeOutAction, ValidateGroup);
            editGroupWindow.Title = "Add User Group";
            logOutMonitoring?.MonitorWindow(editGroupWindow);
            editGroupWindow.DataContext = viewModel;
            // ShowDialog returns a nullable bool, and GetValueOrDefault treats null the same as a
            // cancel.
            if (editGroupWindow.ShowDialog().GetValueOrDefault())
            {
                viewModel.CommitChanges();
                group = viewModel.GetDataModel();
                transactionGroupManagement.CreateAuthorisationGroup(group);
                groups.Add(viewModel);
                SelectedGroupIndex = groups.Count - 1;
            }
        }

        /// <summary>
        /// Follows the same flow as Add, except that the template is first filled from the selected
        /// group via BuildGroupCopy.
        /// </summary>
        private void AddDuplicate()
        {
            resetTimeOutAction();
            editGroupWindow = new EditGroupWindow(resetTimeOutAction, ValidateGroup);
            editGroupWindow.Title = "Duplicate User Group";
            logOutMonitoring?.MonitorWindow(editGroupWindow);
            var groupTemplate = transactionGroupManagement.BuildGroupTemplate();
            // GetDataModel also commits the selected group's pending view-model values into its
            // model before they are copied. Because the copied name equals the source's,
            // ValidateGroup reports a duplicate name until the user changes it, as long as the
            // template's Id differs from the source's.
            BuildGroupCopy(SelectedGroup.GetDataModel(), groupTemplate);
            var viewModel = new GroupViewModel(groupTemplate);
            editGroupWindow.DataContext = viewModel;
            if (editGroupWindow.ShowDialog().GetValueOrDefault())
            {
                viewModel.CommitChanges();
                transactionGroupManagement.CreateAuthorisationGroup(viewModel.GetDataModel());
                groups.Add(viewModel);
                SelectedGroupIndex = groups.Count - 1;
            }
        }

        /// <summary>
        /// Copies the name, description and operation values onto the target's existing structure,
        /// matching definitions and operations by Id. No definitions or operations are added or
        /// removed. A target definition missing from the source is left untouched, while a target
        /// operation missing from the source is set to false. For example, if the source has
        /// operation A true and no B, the target's A becomes true and its B becomes false.
        /// </summary>
        private void BuildGroupCopy(AuthorisationGroup sourceGroup, AuthorisationGroup targetGroup)
        {
            targetGroup.Name = sourceGroup.Name;
            targetGroup.Description = sourceGroup.Description;

            foreach (var targetDefinition in targetGroup.Definitions)
            {
                var sourceDefinition = sourceGroup.Definitions.FirstOrDefault(d => d.Id == targetDefinition.Id);
                if (sourceDefinition == null) continue;

                foreach (var targetOperation in targetDefinition.Operations)
                {
                    var sourceOperation = sourceDefinition.Operations.SingleOrDefault(o => o.Id == targetOperation.Id);
                    targetOperation.Value = (sourceOperation != null && sourceOperation.Value);
                }
            }
        }

        /// <summary>
        /// Edits the selected group's view model in place, so the list shows the changes while the
        /// dialog is open. On true the changes are committed and sent to the transaction as an
        /// update; otherwise ResetChanges restores the values from the model. Unlike Add, no window
        /// title is set here.
        /// </summary>
        private void Edit()
        {
            resetTimeOutAction();
            editGroupWindow = new EditGroupWindow(resetTimeOutAction, ValidateGroup);
            logOutMonitoring?.MonitorWindow(editGroupWindow);
            editGroupWindow.DataContext = SelectedGroup;
            if (editGroupWindow.ShowDialog().GetValueOrDefault())
            {
                SelectedGroup.CommitChanges();
                transactionGroupManagement.UpdateAuthorisationGroup(SelectedGroup.GetDataModel());
            }
            else
            {
                SelectedGroup.ResetChanges();
            }
        }

        /// <summary>
        /// Removal is keyed by the group's name, not its Id. Afterwards the selection moves to the
        /// first remaining group, or to -1 when the list is empty, which disables the
        /// selection-dependent commands.
        /// </summary>
        private void Remove()
        {
            resetTimeOutAction();
            if (MessageBox.Show("Are you sure you want to completely remove this group?", "Group removing", MessageBoxButton.YesNo)
                == MessageBoxResult.Yes)
            {
                transactionGroupManagement.RemoveAuthorisationGroup(SelectedGroup.Name);
                groups.Remove(SelectedGroup);
                SelectedGroupIndex = groups.Count > 0 ? 0 : -1;
            }
            // Called again once the modal message box closes, so the time spent answering it is
            // not counted against the timeout.
            resetTimeOutAction();
        }

        /// <summary>
        /// Returns null when the group is acceptable, otherwise the first failing message. The
        /// checks run in order: empty name, then a name already used by another group, then the
        /// reserved name "None". A group is matched by a different Id, so an edited group can keep
        /// its own name. The comparison is case-sensitive, so "none" passes.
        /// </summary>
        private string ValidateGroup(GroupViewModel groupToValidate)
        {
            if (string.IsNullOrEmpty(groupToValidate.Name))
            {
                return "Group name must not be empty";
            }
            if (groups.Any(groupViewModel => groupViewModel.Name == groupToValidate.Name && groupViewModel.Id != groupToValidate.Id))
            {
                return "Authorisation group with the same name already exists";
            }
            if (groupToValidate.Name == "None")
            {
                return "The given authorisation group name is reserved and can not be applied";
            }
            return null;
        }

        public RelayCommand AddCommand { get; private set; }

        public RelayCommand AddDuplicateCommand { get; private set; }

        public RelayCommand EditCommand { get; private set; }

        public RelayCommand RemoveCommand { get; private set; }

        public IEnumerable<GroupViewModel> Groups { get { return groups; } }

        /// <summary>
        /// True only when the index points at an existing entry. The initial 0 with an empty list,
        /// or -1, yields false, and SelectedGroup is then null.
        /// </summary>
        private bool HasSelectedGroup()
        {
            return (SelectedGroupIndex > -1) && (SelectedGroupIndex < groups.Count);
        }

        private int selectedGroupIndex = 0;

        /// <summary>
        /// <see cref="SelectedGroupIndex"/> gets or sets the index of the selected group.
        /// </summary>
        public int SelectedGroupIndex
        {
            get
            {
                return selectedGroupIndex;
            }
            // Resets the timeout even when the value is unchanged. SelectedGroup is notified as
            // well because it is derived from the index.
            set
            {
                resetTimeOutAction();
                if (selectedGroupIndex == value)
                    return;

                selectedGroupIndex = value;
                RaisePropertyChanged("SelectedGroupIndex");
                RaisePropertyChanged("SelectedGroup");
            }
        }

        public GroupViewModel SelectedGroup { get { return HasSelectedGroup() ? groups[SelectedGroupIndex] : null; } }

        private void PopoulateGroups()
        {
            // Lists the available groups, then fetches the full details of each one by Id, making
            // one call per group.
            foreach (var group in transactionGroupManagement.GetAvailableAuthorisationGroups().Select(t => transactionGroupManagement.GetAuthorisationGroupDetails(t.Id)))
            {
                var viewModel = new GroupViewModel(group);
                groups.Add(viewModel);
            }
        }

        /// <summary>
        /// Asks the transaction to validate first. If validation fails, the error text is returned
        /// and nothing is committed; null means the commit happened.
        /// </summary>
        public string ValidateAndCommit()
        {
            resetTimeOutAction();
            var error = transactionGroupManagement.Validate();
            if (error != null)
                return error;

            transactionGroupManagement.Commit();
            return null;
        }

        public void Reset()
        {
            transactionGroupManagement.Reset();
        }

        public void CloseDialogs()
        {
            // Closes the tracked dialog only if it is still loaded.
            if (editGroupWindow != null && editGroupWindow.IsLoaded) editGroupWindow.Close();
        }
    }
}
