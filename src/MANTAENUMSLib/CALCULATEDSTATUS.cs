/*
 * Declares a COM-identified enum of calculated-result statuses; its member names and fixed numeric
 * values must match the type library named in the attribute for type equivalence.
 */
namespace MANTAENUMSLib
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("6f858cb7-356b-11d5-84b5-0050dae00239", "MANTAENUMSLib.CALCULATEDSTATUS")]
    public enum CALCULATEDSTATUS
    {
        CALCULATEDSTATUS_CANNOT = 3,
        CALCULATEDSTATUS_ERROR = 4,
        CALCULATEDSTATUS_NORESULT = 2,
        /// <summary>
        /// Zero is the enum default, so an unset status reads as NOTYET.
        /// </summary>
        CALCULATEDSTATUS_NOTYET = 0,
        CALCULATEDSTATUS_OK = 1,
        CALCULATEDSTATUS_POLATION_CANNOTFINDX = 7,
        CALCULATEDSTATUS_POLATION_INANDEXFAIL = 11,
        CALCULATEDSTATUS_POLATION_MULTIXWITHINRANGE = 10,
        CALCULATEDSTATUS_POLATION_XGTRANGE = 5,
        CALCULATEDSTATUS_POLATION_XLTRANGE = 6,
        CALCULATEDSTATUS_POLATION_YGTRANGE = 8,
        CALCULATEDSTATUS_POLATION_YLTRANGE = 9
    }
}
