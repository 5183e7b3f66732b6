using System;

namespace UserManagementLibrary.Annotations
{
    /// <summary>
    /// Specify what is considered used
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default equals Itself, value 1; it is declared before Itself, which an enum permits.
        /// </summary>
        Default = Itself,
        Itself = 1,
        /// <summary>Members of entity marked with attribute are considered used</summary>
        Members = 2,
        /// <summary>
        /// Combines both flags, value 3.
        /// </summary>
        WithMembers = Itself | Members
    }
}
