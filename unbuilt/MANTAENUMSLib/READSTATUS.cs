/*
 * Lists well reading statuses with implicit values 0 to 5; the MIS import treats only
 * READSTATUS_OK as a reading that has a value.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace MANTAENUMSLib
{
    [TypeIdentifier("6f858cb7-356b-11d5-84b5-0050dae00239", "MANTAENUMSLib.READSTATUS")]
    [CompilerGenerated]
    public enum READSTATUS
    {
        READSTATUS_PENDING,
        READSTATUS_OK,
        READSTATUS_OVERFLOW,
        READSTATUS_UNDERFLOW,
        READSTATUS_NOTREAD,
        READSTATUS_READERROR
    }
}
