/*
 * COM interop view of a read configuration that exposes whether it was imported, plus its
 * additional parameters as a count, per-index short names and per-index data, all read-only.
 */
namespace MHLDLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("80194464-9F89-11D4-83EC-0050DAE00239")]
    [TypeIdentifier]
    public interface IReadConfigurationMantaUsage
    {
        bool IsImported
        {
            [DispId(37)]
            get;
        }

        int NumAdditionalParams
        {
            [DispId(39)]
            get;
        }

        [IndexerName("AdditionalParamShortName")]
        string this[[In] int lParamNum]
        {
            [DispId(40)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// A parameterized property getter declared as a plain method, since the interface's one
        /// indexer already serves the short names. SpecialName marks it as an accessor.
        /// </summary>
        [SpecialName]
        [DispId(41)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AdditionalParamData([In] int lParamNum);
    }
}
