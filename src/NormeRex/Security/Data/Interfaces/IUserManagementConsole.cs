using NormeRex.PlugIns.Interfaces.Security;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Defines interface to user management console dialog
    /// </summary>
    public interface IUserManagementConsole: IUserSessionConsole
    {
        /// <summary>
        /// Displays user management console
        /// </summary>
        void Display(object ownerWindowHandle);

        /// <summary>
        /// With isMandatory true the user must change the password; returns whether it was changed.
        /// </summary>
        bool DisplayChangePassword(object ownerWindowHandle, bool isMandatory);
    }
}
