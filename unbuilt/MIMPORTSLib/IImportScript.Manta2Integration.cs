/*
 * Declares a COM import-script interface. A script is loaded from a file or a string, and the data
 * to import is loaded from a file or set as text. The script can check compatibility, then import
 * into readings or run DoImport2. Error text, plates data and a count of imported readings are
 * exposed as separate read-only properties. The interface is dual by default, so member order
 * fixes vtable slots while DispIds serve late-bound callers.
 */
namespace MIMPORTSLib {
    using System.Runtime.InteropServices;

    [ComImport()]
    [Guid("4DFBE576-6EA0-4EFA-87F2-355FE8A30AE4")]
    [TypeIdentifier()]
    public interface IImportScript {
        
        /// <summary>
        /// Load, LoadFromBSTR, LoadDataFileToImport, CheckIsCompatible, ImportToReadings and
        /// DoImport2 report their outcome as a bool return.
        /// </summary>
        [DispId(1)]
        bool Load([In()]
                  [MarshalAs(UnmanagedType.BStr)]
                  string bstrFilename);
        
        [DispId(3)]
        string ImportDescription {
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(5)]
        int PlateWidth {
            [DispId(5)]
            get;
        }
        
        [DispId(6)]
        int PlateHeight {
            [DispId(6)]
            get;
        }
        
        [DispId(12)]
        bool LoadDataFileToImport([In()]
                                  [MarshalAs(UnmanagedType.BStr)]
                                  string bstrFilename);
        
        [DispId(14)]
        bool CheckIsCompatible();
        
        [DispId(20)]
        object ImportedMantaUsage {
            [DispId(20)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
        
        [DispId(24)]
        bool LoadFromBSTR([In()]
                          [MarshalAs(UnmanagedType.BStr)]
                          string bstrImportScriptText);
        
        /// <summary>
        /// hWnd is passed as a plain int, while the template, usage and readings objects go across
        /// as IDispatch pointers.
        /// </summary>
        [DispId(25)]
        bool ImportToReadings([In()]
                              int hWnd,
                              [In()]
                              [MarshalAs(UnmanagedType.IDispatch)]
                              object pITemplate,
                              [In()]
                              [MarshalAs(UnmanagedType.IDispatch)]
                              object pIMantaUsage,
                              [In()]
                              [MarshalAs(UnmanagedType.IDispatch)]
                              object pIReadings);
        
        [DispId(28)]
        string ImportErrorMsg {
            [DispId(28)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(39)]
        string DataToImport {
            [DispId(39)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(39)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(41)]
        bool DoImport2();
        
        /// <summary>
        /// The plates data is a separate read-only IDispatch property typed as object, so it must
        /// be cast before use.
        /// </summary>
        [DispId(42)]
        object DoImport2PlatesData {
            [DispId(42)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
        
        [DispId(43)]
        int NumReadingsImported {
            [DispId(43)]
            get;
        }
    }
}
