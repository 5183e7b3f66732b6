/*
 * Lists the kinds of read a matrix can hold; with no explicit values, ENDPOINT through IMAGE are 0
 * to 4 in declared order.
 */
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;

namespace MANTAENUMSLib
{
    [TypeIdentifier("6f858cb7-356b-11d5-84b5-0050dae00239", "MANTAENUMSLib.READINGTYPE")]
    public enum READINGTYPE
    {
        READINGTYPE_ENDPOINT,
        READINGTYPE_KINETICS,
        READINGTYPE_SCAN,
        READINGTYPE_SPECTRUM,
        READINGTYPE_IMAGE,
    }
}
