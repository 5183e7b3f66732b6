/*
 * Lists a reading's status; values are implicit, PENDING 0 through READERROR 5, so reordering
 * members changes what each COM value means.
 */
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;

namespace MANTAENUMSLib
{
    [TypeIdentifier("6f858cb7-356b-11d5-84b5-0050dae00239", "MANTAENUMSLib.READSTATUS")]
    public enum READSTATUS
    {
        READSTATUS_PENDING,
        READSTATUS_OK,
        READSTATUS_OVERFLOW,
        READSTATUS_UNDERFLOW,
        READSTATUS_NOTREAD,
        READSTATUS_READERROR,
    }
}
