// Stand-in for the ProcessPrivileges library (not served): the members our code calls. Enabling a privilege of the process token is a Windows call; here the enabler only holds the privileges asked for, and nothing is changed.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ProcessPrivileges
{
    /// <summary> The privileges of a process token that our code asks for. </summary>
    public enum Privilege
    {
        TakeOwnership,
        Restore,
    }

    /// <summary>
    /// Holds the given privileges of the process enabled until it is disposed.
    /// </summary>
    public sealed class PrivilegeEnabler : IDisposable
    {
        private readonly List<Privilege> privileges;

        public PrivilegeEnabler(Process process, params Privilege[] privileges)
        {
            if (process == null) throw new ArgumentNullException(nameof(process));
            this.privileges = new List<Privilege>(privileges ?? new Privilege[0]);
        }

        public void Dispose()
        {
            privileges.Clear();
        }
    }
}
