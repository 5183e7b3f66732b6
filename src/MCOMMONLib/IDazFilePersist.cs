/*
 * Declares a COM interface for loading and saving by file name, with a load that also takes a
 * version number and a flag read after loading.
 */
namespace MCOMMONLib {
    using System.Runtime.InteropServices;

    [ComImport()]
    [Guid("B97D536E-22CC-11D5-8499-0050DAE00239")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier()]
    public interface IDazFilePersist {
        
        [DispId(1)]
        void FileLoad([In()]
                      [MarshalAs(UnmanagedType.BStr)]
                      string bstrFileName);
        
        [DispId(2)]
        void FileSave([In()]
                      [MarshalAs(UnmanagedType.BStr)]
                      string bstrFileName);
        
        [DispId(7)]
        void FileLoadWithVer([In()]
                             [MarshalAs(UnmanagedType.BStr)]
                             string bstrFileName,
                             [In()]
                             int lVersionNum);
        
        [DispId(8)]
        bool LoadedOK {
            [DispId(8)]
            get;
        }
    }
}
