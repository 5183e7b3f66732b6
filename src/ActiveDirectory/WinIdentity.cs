using System.Runtime.InteropServices;
using System.Text;

namespace ActiveDirectory
{
    /// <summary> Win32 account lookup by SID, used by <see cref="WinUsers"/>. </summary>
    internal static class WinIdentity
    {
        internal enum SID_NAME_USE
        {
            SidTypeUser = 1,
            SidTypeGroup,
            SidTypeDomain,
            SidTypeAlias,
            SidTypeWellKnownGroup,
            SidTypeDeletedAccount,
            SidTypeInvalid,
            SidTypeUnknown,
            SidTypeComputer
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool LookupAccountSid(string lpSystemName, byte[] Sid, StringBuilder lpName, ref uint cchName,
            StringBuilder ReferencedDomainName, ref uint cchReferencedDomainName, out SID_NAME_USE peUse);
    }
}
