/*
 * Integer enums that mirror a COM type library's read status and result kind values;
 * TypeIdentifier gives the library GUID and the full type name, so embedded copies from different
 * assemblies are treated as one type.
 */
namespace MANTAENUMSLib
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("6f858cb7-356b-11d5-84b5-0050dae00239", "MANTAENUMSLib.READSTATUS")]
    public enum READSTATUS : int
    {
        READSTATUS_PENDING = 0,
        READSTATUS_OK = 1,
        READSTATUS_OVERFLOW = 2,
        READSTATUS_UNDERFLOW = 3,
        READSTATUS_NOTREAD = 4,
        READSTATUS_READERROR = 5,
    }

    [TypeIdentifier("6f858cb7-356b-11d5-84b5-0050dae00239", "MANTAENUMSLib.RESULTTYPE")]
    public enum RESULTTYPE : int
    {
        RESULTTYPE_NOTSPECIFIED = 0,
        RESULTTYPE_ENDPOINT = 1,
        RESULTTYPE_KINETICCYCLE = 2,
        RESULTTYPE_SCANPOINT = 3,
        RESULTTYPE_TEMPERATUREONLY = 4,
        RESULTTYPE_DISPENSERVOLUMEONLY = 5,
    }
}
