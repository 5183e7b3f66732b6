/*
 * Declares the COM import-script engine. A script is loaded from a file with Load or from text
 * with LoadFromBSTR. The data comes from LoadDataFileToImport or is set as the DataToImport
 * string. DoImport2 runs the import, and DoImport2PlatesData, the imported matrix names and the
 * reading count describe what was imported. Success of each step is a bool, with ImportErrorMsg as
 * a separate string property.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MIMPORTSLib
{
    [ComImport]
    [TypeIdentifier]
    [Guid("4DFBE576-6EA0-4EFA-87F2-355FE8A30AE4")]
    public interface IImportScript
    {
        /// <summary>
        /// The bool is the COM method's return value; a failing HRESULT would instead surface as a
        /// .NET exception, since these methods are not marked PreserveSig.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        bool Load([In][MarshalAs(UnmanagedType.BStr)] string bstrFilename);
        [DispId(3)]
        string ImportDescription { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(5)]
        int PlateWidth { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(5)] get; }
        [DispId(6)]
        int PlateHeight { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(6)] get; }
        [DispId(7)]
        int NumMatrices { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(7)] get; }
        [DispId(9)]
        int ReadingType { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(9)] get; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        bool LoadDataFileToImport([In][MarshalAs(UnmanagedType.BStr)] string bstrFilename);
        /// <summary>
        /// This method takes no arguments, so it can only judge state the object already holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        bool CheckIsCompatible();
        [DispId(16)]
        int NumAdditionalParams { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(16)] get; }
        /// <summary>
        /// This property is exposed as an indexer named AdditionalParamShortName. The long name and
        /// data for the same number are plain get_ methods, because a type cannot declare two
        /// indexers with the same int signature.
        /// </summary>
        [IndexerName("AdditionalParamShortName")]
        [DispId(17)]
        string this[[In] int lParamNum]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(17)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(18)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AdditionalParamData([In] int lParamNum);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(19)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AdditionalParamLongName([In] int lParamNum);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        bool LoadFromBSTR([In][MarshalAs(UnmanagedType.BStr)] string bstrImportScriptText);
        [DispId(28)]
        string ImportErrorMsg { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(28)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(29)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_ImportedMatrixName([In] int lzMatrixNum);
        /// <summary>
        /// This property is a BSTR in both directions, so the whole data text is copied across on
        /// each get and each set.
        /// </summary>
        [DispId(39)]
        string DataToImport
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(39)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(39)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(41)]
        bool DoImport2();
        /// <summary>
        /// The plates data arrives as an IDispatch typed object, so callers must cast it or
        /// late-bind to reach its members.
        /// </summary>
        [DispId(42)]
        object DoImport2PlatesData { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(42)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        // The read configuration of the imported data and the number of
        // readings imported, which Manta2Import reads after DoImport2
        [DispId(20)]
        object ImportedMantaUsage { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(20)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        [DispId(43)]
        int NumReadingsImported { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(43)] get; }
    }
}
