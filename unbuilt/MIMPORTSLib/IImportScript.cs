/*
 * Declares a COM dispatch interface for an import script, with members to load it from a file name
 * or from a string, load a data file, check compatibility, run the import, and read plate size,
 * matrix count and names, additional parameters and the resulting plate data object. Most
 * operations return bool, and string results are marshalled as BSTR.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Permissions;

namespace MIMPORTSLib
{
    [ComImport]
    [Guid("4DFBE576-6EA0-4EFA-87F2-355FE8A30AE4")]
    [TypeIdentifier]
    [CompilerGenerated]
    public interface IImportScript
    {
        /// <summary>
        /// Late-bound IDispatch calls identify each member by its dispatch ID, not by declaration
        /// order, so these IDs must match the type library.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool Load([In][MarshalAs(UnmanagedType.BStr)] string bstrFilename);

        [DispId(3)]
        string ImportDescription
        {
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(5)]
        int PlateWidth
        {
            [DispId(5)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(6)]
        int PlateHeight
        {
            [DispId(6)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(7)]
        int NumMatrices
        {
            [DispId(7)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Exposed as a plain int, not as READINGTYPE.
        /// </summary>
        [DispId(9)]
        int ReadingType
        {
            [DispId(9)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool LoadDataFileToImport([In][MarshalAs(UnmanagedType.BStr)] string bstrFilename);

        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool CheckIsCompatible();

        [DispId(16)]
        int NumAdditionalParams
        {
            [DispId(16)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// C# allows only one indexer per type, so this indexed property becomes the indexer named
        /// AdditionalParamShortName, while the other indexed properties appear as SpecialName get_
        /// methods.
        /// </summary>
        [DispId(17)]
        [IndexerName("AdditionalParamShortName")]
        string this[[In] int lParamNum]
        {
            [DispId(17)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(18)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AdditionalParamData([In] int lParamNum);

        [SpecialName]
        [DispId(19)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AdditionalParamLongName([In] int lParamNum);

        [DispId(24)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool LoadFromBSTR([In][MarshalAs(UnmanagedType.BStr)] string bstrImportScriptText);

        [DispId(28)]
        string ImportErrorMsg
        {
            [DispId(28)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [SpecialName]
        [DispId(29)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_ImportedMatrixName([In] int lzMatrixNum);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(41)]
        bool DoImport2();

        /// <summary>
        /// Returned as a bare IDispatch object, so callers must cast it to the interface they
        /// expect.
        /// </summary>
        [DispId(42)]
        object DoImport2PlatesData
        {
            [DispId(42)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}
