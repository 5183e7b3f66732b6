/*
 * Gives COM clients two ways to read the name of the user running the current process: the Windows
 * security identity and the environment user name.
 */
using System;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace MantaSecurity
{
    [ComVisible(true), Guid("5C71973A-DC9C-457a-BD9E-BF3BC26158B8"),
#pragma warning disable 0618 // ignore obsolete warning for ComSourceInterfaces
    ComSourceInterfaces(typeof(MantaSecurityManagerEvents)),
#pragma warning restore 0618
    ClassInterface(ClassInterfaceType.AutoDual)]
    public class MantaUtility
    {
        public MantaUtility()
        {
        }

        /// <summary>
        /// Gets the current Windows identity
        /// </summary>
        /// <returns></returns>
        public string GetWindowsIdentity()
        {
            return WindowsIdentity.GetCurrent().Name;
        }

        /// <summary>
        /// Returns the value of Environment.UserName
        /// </summary>
        /// <returns></returns>
        public string GetEnvironmentUserName()
        {
            return Environment.UserName;
        }
    }
}
