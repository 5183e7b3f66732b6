/*
 * Declares a COM interface, identified by its GUID, with a single read-only property that returns
 * the IScriptsDir string marshalled from a BSTR.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace MADMINLib
{
    [ComImport]
    [Guid("67DDA91A-D1AA-11D4-8449-0050DAE00239")]
    [TypeIdentifier]
    [CompilerGenerated]
    public interface IMantaPaths
    {
        [DispId(16)]
        string IScriptsDir
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(16)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
