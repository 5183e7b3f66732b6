/*
 * Lists reading kinds with explicit values 0 to 4; PlatesDataToPmc converts only ENDPOINT and
 * KINETICS and throws NotImplementedException for every other kind.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace MANTAENUMSLib
{
    [TypeIdentifier("6f858cb7-356b-11d5-84b5-0050dae00239", "MANTAENUMSLib.READINGTYPE")]
    [CompilerGenerated]
    public enum READINGTYPE
    {
        READINGTYPE_ENDPOINT = 0,
        READINGTYPE_KINETICS = 1,
        READINGTYPE_SCAN = 2,
        READINGTYPE_SPECTRUM = 3,
        READINGTYPE_IMAGE = 4
    }
}
