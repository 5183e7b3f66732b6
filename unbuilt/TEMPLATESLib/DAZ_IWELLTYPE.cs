/*
 * Declares an integer enum of well kinds, matched to the COM library's enum by scope GUID and
 * name, so its numbers must stay fixed.
 */
namespace TEMPLATESLib {
    
    
    [System.Runtime.InteropServices.TypeIdentifierAttribute("7c6cdc67-1d0e-11d4-833b-0050dae00239", "TEMPLATESLib.DAZ_IWELLTYPE")]
    public enum DAZ_IWELLTYPE {
        
        DAZ_IWELLTYPE_UNUSED = 0,
        
        DAZ_IWELLTYPE_STANDARD = 1,
        
        DAZ_IWELLTYPE_CONTROL = 2,
        
        DAZ_IWELLTYPE_BLANK = 3,
        
        DAZ_IWELLTYPE_UNKNOWN = 4,
        
        DAZ_IWELLTYPE_SPIKE = 5,
        
        DAZ_IWELLTYPE_USER = 6,
    }
}
