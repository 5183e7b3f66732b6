using System.Runtime.InteropServices;

namespace MANTAENUMSLib
{
    /// <summary>
    /// The user's flag on a well (read by MATRIXDATALib.IStatusesBase). Taken from 051_Manta2Integration's
    /// MANTAENUMSLib.cs, whose other enums stand here already; values must match the COM enumeration.
    /// </summary>
    [TypeIdentifier("6f858cb7-356b-11d5-84b5-0050dae00239", "MANTAENUMSLib.USERSTATUS")]
    public enum USERSTATUS
    {
        USERSTATUS_NOTFLAGGED = 0,
        USERSTATUS_HIGHLIGHTED = 1,
        USERSTATUS_USERFLAGGED = 2,
        USERSTATUS_DELETED = 3,
        USERSTATUS_REMOVED = 4
    }
}
