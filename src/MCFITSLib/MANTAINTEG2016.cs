/*
 * Declares two integer status enums used by COM calls, whose values cross the boundary as plain
 * integers, so each explicit number must stay as shown.
 */
namespace MCFITSLib {
    
    
    /// <summary>
    /// The scope GUID and full type name in TypeIdentifier are what let this local enum be treated
    /// as equivalent to the library's own enum.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("6f45c5fe-3eb1-4a81-81af-ec48ba2bff44", "MCFITSLib.FITERRORCODE")]
    [System.Runtime.InteropServices.GuidAttribute("58FEAD19-7B82-4131-85B6-11CA09EEE627")]
    public enum FITERRORCODE {
        
        FITERRORCODE_OK = 0,
        
        FITERRORCODE_INVALIDSET = 1,
        
        FITERRORCODE_ERROR = 2,
    }
    
    [System.Runtime.InteropServices.TypeIdentifierAttribute("6f45c5fe-3eb1-4a81-81af-ec48ba2bff44", "MCFITSLib.POLATECODE")]
    [System.Runtime.InteropServices.GuidAttribute("F7F08618-7A86-4A29-B24F-25ADF1170D7D")]
    public enum POLATECODE {
        
        POLATECODE_OK = 0,
        
        POLATECODE_XGTRANGE = 1,
        
        POLATECODE_XLTRANGE = 2,
        
        POLATECODE_YGTRANGE = 3,
        
        POLATECODE_YLTRANGE = 4,
        
        POLATECODE_CANNOTFINDX = 5,
        
        POLATECODE_ERROR = 6,
        
        POLATECODE_MULTIXWITHINRANGE = 7,
        
        POLATECODE_INANDEXFAIL = 8,
    }
}
