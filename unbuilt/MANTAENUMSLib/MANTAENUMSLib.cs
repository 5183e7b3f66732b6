/*
 * Declares three integer enums, for reading kind, user status and read status, which are shared
 * with COM libraries by type equivalence on scope GUID and name.
 */
namespace MANTAENUMSLib {


    [System.Runtime.InteropServices.TypeIdentifierAttribute("6f858cb7-356b-11d5-84b5-0050dae00239", "MANTAENUMSLib.READINGTYPE")]
    public enum READINGTYPE {
        
        READINGTYPE_ENDPOINT = 0,
        
        READINGTYPE_KINETICS = 1,
        
        READINGTYPE_SCAN = 2,
        
        READINGTYPE_SPECTRUM = 3,
        
        READINGTYPE_IMAGE = 4,
    }

    /// <summary>
    /// Values travel as integers through COM, so each number must stay fixed; a new member needs a
    /// new number, not a renumbering of the ones shown.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("6f858cb7-356b-11d5-84b5-0050dae00239", "MANTAENUMSLib.USERSTATUS")]
    public enum USERSTATUS {
        
        USERSTATUS_NOTFLAGGED = 0,
        
        USERSTATUS_HIGHLIGHTED = 1,
        
        USERSTATUS_USERFLAGGED = 2,
        
        USERSTATUS_DELETED = 3,
        
        USERSTATUS_REMOVED = 4,
    }

    /// <summary>
    /// A status read from COM that matches none of these numbers still converts to this enum, so
    /// switch code needs a default case.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("6f858cb7-356b-11d5-84b5-0050dae00239", "MANTAENUMSLib.READSTATUS")]
    public enum READSTATUS {
        
        READSTATUS_PENDING = 0,
        
        READSTATUS_OK = 1,
        
        READSTATUS_OVERFLOW = 2,
        
        READSTATUS_UNDERFLOW = 3,
        
        READSTATUS_NOTREAD = 4,
        
        READSTATUS_READERROR = 5,
    }
}
