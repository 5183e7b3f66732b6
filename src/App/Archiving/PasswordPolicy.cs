namespace App.Archiving
{
    /// <summary>
    /// Gathers parameters that determine some aspects of the Change Password 
    /// window's operation.
/// </summary>
    class PasswordPolicy
    {
        /// <summary>
        /// Fixed at construction; the change password view model reads it once when it is created.
        /// </summary>
        readonly bool isMandatory;
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="isMandatory">true if the password change should be considered 
        /// a 'mandatory' password change.</param>
        public PasswordPolicy ( bool isMandatory )
        {
            // A mandatory change hides Cancel and shows the explanatory text in the change
            // password window.
            this.isMandatory=isMandatory;
        }
        /// <summary>
        /// Gets whether the password change is 'mandatory':
        /// </summary>
        /// <remarks>
        /// Certain window text and behaviors differ between mandatory and other password changes.
        /// </remarks>
        public bool IsMandatory
        {
            get
            {
                return isMandatory;
            }
        }
    }
}
