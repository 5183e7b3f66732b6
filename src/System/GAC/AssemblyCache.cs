using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace System.GAC
{
    /// <summary>
    /// Reads the global assembly cache through the Fusion API (fusion.dll of the .NET Framework): enumerates its
    /// assemblies and reads their name, version, culture and public key token.
    /// </summary>
    public static class AssemblyCache
    {
        private const uint AsmCacheGac = 0x2;

        /// <summary>
        /// Starts an enumeration of the assemblies in the global assembly cache.
        /// </summary>
        public static IAssemblyEnum CreateGACEnum()
        {
            IAssemblyEnum assemblyEnum;
            Marshal.ThrowExceptionForHR(NativeMethods.CreateAssemblyEnum(out assemblyEnum, IntPtr.Zero, null, AsmCacheGac, IntPtr.Zero));
            return assemblyEnum;
        }

        /// <summary>
        /// Gives the next assembly of the enumeration; 0 while there is one, another value (S_FALSE) at the end.
        /// </summary>
        public static int GetNextAssembly(IAssemblyEnum assemblyEnum, out IAssemblyName name)
        {
            return assemblyEnum.GetNextAssembly(IntPtr.Zero, out name, 0);
        }

        public static string GetName(IAssemblyName name)
        {
            uint size = 0;
            name.GetName(ref size, null);
            var buffer = new StringBuilder((int)size);
            Marshal.ThrowExceptionForHR(name.GetName(ref size, buffer));
            return buffer.ToString();
        }

        public static Version GetVersion(IAssemblyName name)
        {
            uint high;
            uint low;
            Marshal.ThrowExceptionForHR(name.GetVersion(out high, out low));
            return new Version((int)(high >> 16), (int)(high & 0xFFFF), (int)(low >> 16), (int)(low & 0xFFFF));
        }

        /// <summary>
        /// The assembly's culture; the invariant culture for a neutral assembly.
        /// </summary>
        public static CultureInfo GetCulture(IAssemblyName name)
        {
            var bytes = GetProperty(name, AssemblyNameProperty.Culture);
            var culture = bytes.Length < 2 ? string.Empty : Encoding.Unicode.GetString(bytes).TrimEnd('\0');
            return culture.Length == 0 ? CultureInfo.InvariantCulture : new CultureInfo(culture);
        }

        /// <summary>
        /// The assembly's public key token (empty for an assembly without a strong name).
        /// </summary>
        public static byte[] GetPublicKeyToken(IAssemblyName name)
        {
            return GetProperty(name, AssemblyNameProperty.PublicKeyToken);
        }

        private static byte[] GetProperty(IAssemblyName name, AssemblyNameProperty property)
        {
            uint size = 0;
            name.GetProperty((uint)property, IntPtr.Zero, ref size);
            if (size == 0)
            {
                return new byte[0];
            }

            var buffer = Marshal.AllocHGlobal((int)size);
            try
            {
                Marshal.ThrowExceptionForHR(name.GetProperty((uint)property, buffer, ref size));
                var bytes = new byte[size];
                Marshal.Copy(buffer, bytes, 0, (int)size);
                return bytes;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        private enum AssemblyNameProperty : uint
        {
            PublicKeyToken = 1,
            Culture = 8,
        }

        private static class NativeMethods
        {
            [DllImport("fusion.dll")]
            internal static extern int CreateAssemblyEnum(out IAssemblyEnum assemblyEnum, IntPtr unknownReserved, IAssemblyName name, uint flags, IntPtr reserved);
        }
    }

    /// <summary>
    /// Fusion's assembly name (IAssemblyName).
    /// </summary>
    [ComImport]
    [Guid("CD193BC0-B4BC-11d2-9833-00C04FC31D2E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAssemblyName
    {
        [PreserveSig]
        int SetProperty(uint propertyId, IntPtr property, uint size);

        [PreserveSig]
        int GetProperty(uint propertyId, IntPtr property, ref uint size);

        [PreserveSig]
        int Finalize();

        [PreserveSig]
        int GetDisplayName([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder displayName, ref uint size, uint flags);

        [PreserveSig]
        int BindToObject(ref Guid interfaceId, [MarshalAs(UnmanagedType.IUnknown)] object sink, [MarshalAs(UnmanagedType.IUnknown)] object context, [MarshalAs(UnmanagedType.LPWStr)] string codeBase, long flags, IntPtr reserved, uint reservedSize, out IntPtr result);

        [PreserveSig]
        int GetName(ref uint size, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder name);

        [PreserveSig]
        int GetVersion(out uint versionHigh, out uint versionLow);

        [PreserveSig]
        int IsEqual(IAssemblyName name, uint flags);

        [PreserveSig]
        int Clone(out IAssemblyName name);
    }

    /// <summary>
    /// Fusion's enumeration of the global assembly cache (IAssemblyEnum).
    /// </summary>
    [ComImport]
    [Guid("21B8916C-F28E-11D2-A473-00C04F8EF448")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAssemblyEnum
    {
        [PreserveSig]
        int GetNextAssembly(IntPtr reserved, out IAssemblyName name, uint flags);

        [PreserveSig]
        int Reset();

        [PreserveSig]
        int Clone(out IAssemblyEnum assemblyEnum);
    }
}
