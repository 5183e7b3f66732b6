namespace App.Archiving
{
    internal partial class UsersViewModel
    {
        /// <summary>
        /// A user can be modified once one is selected.
        /// </summary>
        private bool CanModifyUsers()
        {
            return SelectedUser != null;
        }

        /// <summary>
        /// A user can be locked or unlocked once one is selected.
        /// </summary>
        private bool CanLockUnlockUser()
        {
            return SelectedUser != null;
        }
    }
}
