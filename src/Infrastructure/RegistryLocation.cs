/*
 * Presents one registry key path as a location of typed settings, passing every read, write and
 * delete to the shared RegistryAdapter along with that path. The indexer builds child locations by
 * appending a subfolder to the path, so nested locations share one adapter. Integers and booleans
 * are stored as DWORD values, with booleans kept as 1 or 0.
 */
using System;
using System.IO;
using Microsoft.Win32;
using NormeRex.PlugIns.Configuration;

namespace Infrastructure
{
    internal class RegistryLocation : MarshalByRefObject, IPrimitiveLocation
    {
        /// <summary>
        /// Name of the subfolder that derived locations use for product data beneath a root path.
        /// </summary>
        protected const string ProductFolder = "NormeRex Desktop";

        #region Private fields

        private readonly RegistryAdapter           _adapter;
        /// <summary>
        /// Full path including the hive name; the adapter's GetHive splits it again on each call.
        /// </summary>
        private readonly string                    _path;

        #endregion

        #region Constructors

        /// <summary> Initializes a new instance of the <see cref="RegistryLocation"/> class. </summary>
        ///
        /// <param name="adapter"> The settings adapter. </param>
        /// <exception cref="ArgumentNullException"> Thrown when one or more required arguments are
        ///                                          null. </exception>
        public RegistryLocation(RegistryAdapter adapter, string path)
        {
            if (adapter == null)
                throw new ArgumentNullException(nameof(adapter));

            _adapter = adapter;
            _path = path;
        }

        /// <summary>
        /// Path.Combine inserts a backslash between the parts, for example "…\NormeRex" + "NormeRex
        /// Desktop".
        /// </summary>
        protected static string CombinePath(string path, string key) { return System.IO.Path.Combine(path, key); }

        #endregion

        #region Private properties

        private RegistryAdapter Adapter => _adapter;

        private string Path => _path;

        #endregion

        #region IPrimitiveLocation interface implementation

        /// <summary>
        /// Each access builds a new location object, and nothing is cached.
        /// </summary>
        public IPrimitiveLocation this[string subFolder] => new RegistryLocation(Adapter, CombinePath(Path, subFolder));

        public string GetString(string key, string fallbackValue = "")
        {
            // The as-cast yields null when the stored value is not a string, for example a DWORD,
            // so callers can receive null instead of the fallback.
            string result = Adapter.GetValue(Path, key, fallbackValue) as string;
            return result?.TrimEnd('\0');
        }

        public void SetString(string key, string value)
        {
            Adapter.SetValue(Path, key, value, RegistryValueKind.String);
        }

        public int GetInt(string key, int fallbackValue = 0)
        {
            // The unboxing cast throws InvalidCastException when the stored value is not a DWORD,
            // for example a string or a QWORD.
            return (int)Adapter.GetValue(Path, key, fallbackValue);
        }

        public void SetInt(string key, int value)
        {
            Adapter.SetValue(Path, key, value, RegistryValueKind.DWord);
        }

        public bool GetBool(string key, bool fallbackValue = false)
        {
            // Any non-zero DWORD reads as true; the fallback is passed as 1 or 0, so a missing
            // value returns it unchanged.
            return (GetInt(key, fallbackValue ? 1 : 0) != 0);
        }

        public void SetBool(string key, bool value)
        {
            SetInt(key, value ? 1 : 0);
        }

        public byte[] GetBinary(string key, byte[] fallbackValue = null)
        {
            // Returns null when the stored value is not binary.
            return Adapter.GetValue(Path, key, fallbackValue) as byte[];
        }

        public void SetBinary(string key, byte[] value)
        {
            Adapter.SetValue(Path, key, value, RegistryValueKind.Binary);
        }

        public void DeleteValue(string key)
        {
            Adapter.DeleteValue(Path, key);
        }

        public override string ToString()
        {
            return Path;
        }

        #endregion
    }
}
