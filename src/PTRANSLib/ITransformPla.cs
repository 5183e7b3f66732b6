/*
 * Adds a SettingsXml string to the transform COM interface. The string is exchanged as a BSTR in
 * both directions under dispatch id 202.
 */
using System.Runtime.InteropServices;

namespace PTRANSLib
{
    /// <summary>
    /// ITransformPla Interface
    /// </summary>
    [ComImport()]
    [Guid("2B9129F3-4C8E-4EDF-A21A-25E4A98FACA9")]

    public interface ITransformPla : TRANSFORMSLib.ITransform
    {
        //--------Properties-------
        [DispId(202)]
        string SettingsXml
        {
            [DispId(202)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;

            // [In] makes the setter's string flow one way only, into the COM object.
            [param: In]
            [DispId(202)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
