/*
 * Reads, writes, checks and deletes Windows registry values for paths written as a hive name, a
 * backslash and a subkey. Reads and existence checks use native calls and try the 32-bit registry
 * view first, then the 64-bit view. Writes open or create the key natively, marshal the value into
 * unmanaged memory and set it, while deletion goes through the managed Microsoft.Win32 API. Every
 * path is first split by GetHive, and each native handle that gets opened is closed in a finally
 * block. Native failures are logged through the injected log and turned into fallback values or
 * false.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using NormeRex.PlugIns.Logging;
using NormeRex.Desktop.Native;
using Registry = NormeRex.Desktop.Native.Registry;

namespace Infrastructure
{
    internal class RegistryAdapter
    {
        #region Private fields

        /// <summary>
        /// Receives debug and error messages for failed registry operations; it is set once in the
        /// constructor and is not null afterwards.
        /// </summary>
        private readonly ILog                   _log;

        #endregion


        #region Constructors

        /// <summary> Initializes a new instance of the <see cref="RegistryAdapter"/> class. </summary>
        ///
        /// <param name="log"> The log. </param>
        /// <exception cref="ArgumentNullException"> Thrown when one or more required arguments are
        ///                                          null. </exception>
        public RegistryAdapter(ILog log)
        {
            if (log == null)
                throw new ArgumentNullException(nameof(log));

            _log = log;
        }

        #endregion


        #region Private properties

        private ILog Log => _log;

        #endregion


        /// <summary>
        /// Looks in the 32-bit view first and tries the 64-bit view only when the first lookup
        /// handed back the very fallbackValue object. The check is by reference: the private
        /// overload returns the caller's fallback instance on failure and a fresh object on
        /// success, so a found value that merely equals the fallback still counts as found.
        /// </summary>
        public object GetValue(string path, string key, object fallbackValue)
        {
            object result = GetValue(path, key, fallbackValue, RegSAM.Wow64_32Key);
            if (result == fallbackValue)
                result = GetValue(path, key, fallbackValue, RegSAM.Wow64_64Key);

            return result;
        }

        /// <summary>
        /// True when the key can be opened in either the 32-bit or the 64-bit view; the 64-bit view
        /// is tried only after the 32-bit attempt fails.
        /// </summary>
        public bool KeyExists(string path)
        {
            bool result = KeyExists(path, RegSAM.Wow64_32Key);
            if (!result)
                result = KeyExists(path, RegSAM.Wow64_64Key);

            return result;
        }

        public bool KeyExists(string path, RegSAM view)
        {
            // GetHive runs outside the try, so a path with no backslash throws from Substring
            // instead of returning false.
            UIntPtr hive = GetHive(path, out string keyName);
            // Query access combined with the view flag selects which registry view RegOpenKeyEx
            // looks in.
            RegSAM viewSelector = RegSAM.QueryValue | view;

            int    key = 0;
            try
            {
                uint resultCode = Registry.RegOpenKeyEx(hive, keyName, 0, (int) viewSelector, ref key);
                // Any non-zero status, such as a missing key or denied access, counts as absent.
                if (resultCode != 0)
                    return false;

                return true;
            }
            catch (Exception e)
            {
                Log.Debug($"Registry operation failed.", e);
                return false;
            }
            finally
            {
                // Zero means no handle was opened, so only a real handle is closed.
                if (key != 0)
                    Registry.RegCloseKey(key);
            }
        }

        private object GetValue(string path, string key, object fallbackValue, RegSAM view)
        {
            UIntPtr hive = GetHive(path, out string keyName);
            RegSAM  viewSelector = RegSAM.QueryValue | view;

            int    openKey = 0;
            try
            {
                uint resultCode = Registry.RegOpenKeyEx(hive, keyName, 0, (int) viewSelector, ref openKey);
                if (resultCode != 0)
                    return fallbackValue;

                RegistryValueKind valueKind = RegistryValueKind.Unknown;
                // 2048 bytes is only a starting size; the first query overwrites buffSize with the
                // byte count the value needs, and that count sizes the second buffer.
                uint              buffSize = 2048;
                byte[]            buffer = new byte[buffSize];

                // First call to determine buffer size
                int res = Registry.RegQueryValueEx(openKey, key, 0, ref valueKind, buffer, ref buffSize);
                // Second call to read into appropriate buffer
                buffer = new byte[buffSize];
                // The second read uses a buffer of exactly the reported size. Because of that, the
                // buffer holds a string's stored terminating nulls.
                res = Registry.RegQueryValueEx(openKey, key, 0, ref valueKind, buffer, ref buffSize);

                // Kinds that ConvertToObject does not handle yield null, so the caller gets the
                // fallback.
                return ConvertToObject(buffer, valueKind) ?? fallbackValue;
            }
            catch (Exception e)
            {
                Log.Debug($"Registry operation failed.", e);
                return fallbackValue;
            }
            finally
            {
                if (openKey != 0)
                    Registry.RegCloseKey(openKey);
            }
        }


        /// <summary>
        /// Writes in whichever view OpenOrCreateKey picks, not the two-view search used for reads.
        /// The exception thrown on a failed set is caught by the catch below, so no failure from
        /// inside the try reaches the caller; it only shows in the log.
        /// </summary>
        public void SetValue(string path, string key, object value, RegistryValueKind kind)
        {
            int openKey = 0;

            try
            {
                openKey = OpenOrCreateKey(path);

                // actual set, see if it returns value
                IntPtr valueToSet = ConvertFromObject(value, kind, out int valueSize);
                uint    setResult = Registry.RegSetValueExW(openKey, key, 0, kind, valueToSet, valueSize);

                if (setResult != 0)
                {
                    Log.Error($"Error writing value to '{path}\\{key}: 0x{Marshal.GetLastWin32Error():x}, return code: {setResult}", ExceptionHolder.LastException);
                    throw new Exception("Operation failed.");
                }
            }
            catch (Exception e)
            {
                Log.Debug($"Registry value querying failed for path \"{path}\" and key \"{key}\".", e);
            }
            finally
            {
                if (openKey != 0)
                    Registry.RegCloseKey(openKey);
            }
        }

        private int OpenOrCreateKey(string path)
        {
            UIntPtr hive = GetHive(path, out string keyName);
            RegSAM viewSelector = RegSAM.Write;

            // When the process bitness differs from the OS, for example a 32-bit process on a
            // 64-bit system, the write targets the 32-bit view explicitly; otherwise no view flag
            // is added.
            if (Environment.Is64BitOperatingSystem != Environment.Is64BitProcess)
                viewSelector = viewSelector | RegSAM.Wow64_32Key;

            // first open provided registry key
            int    openKey = default;
            uint result = Registry.RegOpenKeyEx(hive, keyName, 0, (int)viewSelector, ref openKey);

            // its first use - create that
            RegResult regResult = default;
            // A zero handle after the open means it failed, so creation is tried with the same
            // access and view.
            if (openKey == 0)
            {
                IntPtr securityAttributes = new IntPtr(0);
                Registry.RegCreateKeyEx(hive, keyName, 0, null, RegOption.NonVolatile, viewSelector, ref securityAttributes, ref openKey, ref regResult);
            }

            // native creation failed - fall back to the managed API
            if (openKey == 0)
            {
                // Any hive other than HKEY_CURRENT_USER, HKEY_CLASSES_ROOT included, is created
                // under LocalMachine here; the managed call uses the process's default view, after
                // which the key is reopened natively.
                if (hive == RegHive.HKEY_CURRENT_USER)
                {
                    Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyName);
                }
                else
                {
                    Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyName);
                }
                uint retz = Registry.RegOpenKeyEx(hive, keyName, 0, (int)viewSelector, ref openKey);
            }

            // This can still be zero if every attempt failed, and SetValue then passes that zero
            // handle to RegSetValueExW.
            return openKey;
        }

        /// <summary>
        /// Returns unmanaged or pinned memory holding value in the native layout for kind, with
        /// size in bytes. A null value, or a kind not listed such as MultiString, gives IntPtr.Zero
        /// and size 0.
        /// </summary>
        private IntPtr ConvertFromObject(object value, RegistryValueKind kind, out int size)
        {
            size = 0;
            IntPtr result = IntPtr.Zero;

            if (value == null)
                return result;

            switch (kind)
            {
                case RegistryValueKind.Binary:
                    byte[] bytes = ((byte[]) value);
                    size = bytes.Length;

                    // Pinning keeps the garbage collector from moving the array while the native
                    // call reads it through the raw address.
                    GCHandle arrayHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                    result = Marshal.UnsafeAddrOfPinnedArrayElement(bytes, 0);
                    break;
                // ExpandString is written like String, including the terminating null.
                case RegistryValueKind.String:
                case RegistryValueKind.ExpandString:
                    string convertToString = ((string) value);
                    // The size counts the terminating null: "ab" is three UTF-16 units, so 6
                    // bytes, and StringToHGlobalUni writes that null after the characters.
                    size = Encoding.Unicode.GetByteCount(convertToString + "\0");
                    result = Marshal.StringToHGlobalUni(convertToString);
                    break;
                case RegistryValueKind.DWord:
                    size = Marshal.SizeOf(typeof(int));
                    result = Marshal.AllocHGlobal(size);
                    // Convert.ToInt32 accepts any convertible value, such as a bool or an in-range
                    // long; a value outside int range throws OverflowException, which SetValue's
                    // catch absorbs.
                    int ptod = Convert.ToInt32(value);

                    Marshal.WriteInt32(result, ptod);
                    break;
                case RegistryValueKind.QWord:
                    size = Marshal.SizeOf(typeof(long));
                    result = Marshal.AllocHGlobal(size);
                    long ptql = Convert.ToInt64(value);

                    Marshal.WriteInt64(result, ptql);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Turns the raw bytes from RegQueryValueEx into a managed value, reading numbers from
        /// offset 0 in the machine's byte order.
        /// </summary>
        private object ConvertToObject(byte[] buffer, RegistryValueKind kind)
        {
            switch (kind)
            {
                case RegistryValueKind.Binary:
                    return buffer;
                case RegistryValueKind.DWord:
                    return BitConverter.ToInt32(buffer, 0);
                case RegistryValueKind.QWord:
                    return BitConverter.ToInt64(buffer, 0);
                case RegistryValueKind.String:
                case RegistryValueKind.ExpandString:
                    // Trailing nulls from the stored terminator are trimmed: the bytes for "a"
                    // plus a null decode to "a\0" and come back as "a".
                    return Encoding.Unicode.GetString(buffer).TrimEnd('\0');
                case RegistryValueKind.MultiString:
                    // MultiString text keeps its separating and trailing nulls.
                    return Encoding.Unicode.GetString(buffer);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Splits at the first backslash: "HKEY_LOCAL_MACHINE\SOFTWARE\NormeRex" gives hive name
        /// "HKEY_LOCAL_MACHINE" and keyName "SOFTWARE\NormeRex". Any name other than current user
        /// or classes root, a misspelled one included, maps to HKEY_LOCAL_MACHINE. A path without a
        /// backslash makes IndexOf return -1, and Substring then throws.
        /// </summary>
        private UIntPtr GetHive(string path, out string keyName)
        {
            int cutIndex = path.IndexOf('\\');

            string keyNameTemp = path.Substring(0, cutIndex);
            string hiveName = keyNameTemp.Trim('\\');

            string temp = path.Substring(cutIndex);
            keyName = temp.Trim('\\');

            if (hiveName == "HKEY_CURRENT_USER")
                return RegHive.HKEY_CURRENT_USER;

            if (hiveName == "HKEY_CLASSES_ROOT")
                return RegHive.HKEY_CLASSES_ROOT;

            return RegHive.HKEY_LOCAL_MACHINE;
        }


        /// <summary>
        /// Deletes through the managed API with no view flag. A missing key returns quietly, but
        /// RegistryKey.DeleteValue(string) throws ArgumentException when the value itself does not
        /// exist, and that exception reaches the caller.
        /// </summary>
        public void DeleteValue(string path, string key)
        {
            UIntPtr hive = GetHive(path, out string keyName);

            using (RegistryKey registryKey = GetRegistryKey(hive, keyName))
            {
                if (registryKey == null)
                    return;

                registryKey.DeleteValue(key);
            }
        }

        /// <summary>
        /// Opens the subkey writable, and every hive except HKEY_CURRENT_USER is opened under
        /// LocalMachine. OpenSubKey returns null when the key is absent.
        /// </summary>
        private RegistryKey GetRegistryKey(UIntPtr hive, string registryKey)
        {
            // we need to modify nativeful path to managed one; we need to open the key in another way
            // as hkey_current_user indicates we are in certain folder
            if (hive != RegHive.HKEY_CURRENT_USER)
            {
                return Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryKey, true);
            }
            else
            {
                return Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registryKey, true);
            }
        }
    }
}
