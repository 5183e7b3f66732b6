// ReSharper disable once RedundantUsingDirective
using System;
// ReSharper disable once RedundantUsingDirective
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Text;
using NormeRex.Common;

namespace NormeRex.Desktop.Licensing.Common
{
    /// <summary>
    /// Holds three byte fingerprints of a machine and moves them to and from a fixed 30-byte
    /// layout: OSKey takes 16 bytes at offset 0, HardwareKey 6 bytes at offset 16 and CPUId 8 bytes
    /// at offset 22.
    /// </summary>
    public class MachineData : IEquatable<MachineData>
    {
        /// <summary>
        /// When set, replaces the OS version and machine name as the source of OSKey, and is padded
        /// or cut to 8 characters.
        /// </summary>
        internal static string UniqueId;

        public byte[] OSKey { get; set; }
        public byte[] HardwareKey { get; set; }
        public byte[] CPUId { get; set; }

        /// <summary>
        /// Each part is read on its own and falls back on its own: the disk reading falls back to a
        /// network address, and the processor reading to a registry GUID.
        /// </summary>
        public static MachineData GetLocalMachineData()
        {
            var result = new MachineData
            {
                HardwareKey = GetPrimaryHardDiskDriveSerialNumber(),
                CPUId = GetProcessorId(),
                OSKey = GetOperatingSystemInfo()
            };
            return result;
        }

        private static byte[] GetOperatingSystemInfo()
        {
            var machineGuid = string.Empty;
            if (!string.IsNullOrEmpty(UniqueId))
            {
                machineGuid = Reverse(UniqueId, 8);
            }
            else
            {
                // Four characters are taken from each part. Version "10.0.19045.0" gives "10.0"
                // and name "PC" gives "PC--", so "10.0PC--" becomes 16 UTF-16 bytes, which is the
                // size the layout reserves.
                machineGuid = Reverse(Environment.OSVersion.Version.ToString(), 4) + Reverse(Environment.MachineName, 4);
            }
            return Encoding.Unicode.GetBytes(machineGuid);
        }

        /// <summary>
        /// Right-pads with '-' and then truncates to desiredLength, so ("ABCDEFGH", 4) gives "ABCD"
        /// and null gives "----".
        /// </summary>
        private static string Reverse(string s, int desiredLength)
        {
            var delimeter = "-";
            if (s == null) s = "";
            while (s.Length < desiredLength)
            {
                s += delimeter;
            }
            return s.Substring(0, desiredLength);
        }

        private static byte[] GetPrimaryHardDiskDriveSerialNumber()
        {
            try
            {
                // Uses the volume that holds the current directory: a root of "C:\" trims to "C",
                // and the query targets deviceid "C:".
                var driveLetter = Path.GetPathRoot(Environment.CurrentDirectory).TrimEnd(':','\\');
                var o = new ManagementObject("win32_logicaldisk.deviceid=\"" + driveLetter + ":\"");
                o.Get();
                var serial = o["VolumeSerialNumber"].ToString();
                var size = BitConverter.GetBytes(Convert.ToUInt64(o["Size"]));
                var l = GetByteArrayFromHex(serial);
                // A serial of 8 hex digits yields 4 bytes, so the two remaining slots take bytes 2
                // and 3 of the size. That makes the 6 bytes that HardwareKey occupies in the
                // layout.
                var r = new byte[6];
                Array.Copy(l, r, l.Length);
                Array.Copy(size, 2, r, l.Length, r.Length - l.Length);
                return r;
            }
            catch (Exception)
            {
                // Any failure here switches to a network address. This includes a WMI error, a
                // missing property, or an odd-length serial whose null result makes l.Length
                // throw.
                return GetPrimaryNetworkCardMacAddress();
            }
        }

        private static byte[] GetPrimaryNetworkCardMacAddress()
        {
            try
            {
                // Takes whichever interface the enumeration returns first, with no filtering by
                // type or state.
                var networkInterface = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault();
                if (networkInterface != null)
                    return networkInterface.GetPhysicalAddress().GetAddressBytes();
            }
            catch (Exception)
            {
                //ignored
            }
            // If there is no interface, or an exception is thrown, the result is eight zero bytes.
            return new byte[8];
        }

        private static byte[] GetProcessorId()
        {
            var processorId = "";
            try
            {
                var searcher = new ManagementClass("win32_processor");
                var moc = searcher.GetInstances();
                // Only the first processor instance is read, because the break leaves the loop
                // after it.
                foreach (var o in moc)
                {
                    var mo = (ManagementBaseObject)o;
                    processorId += GetProperty(mo);
                    break;
                }
            }
            catch (Exception)
            {
                //ignored
            }
            var result = GetByteArrayFromHex(processorId);
            // An empty processorID gives an empty array and an odd-length one gives null; both
            // cases switch to the registry GUID.
            if (result == null || result.Length == 0)
            {
                //if wmi is inaccessible, find machineguid from registry.
                result = GetMachineGuidFromRegistry();
            }
            return result;
        }

        private static byte[] GetMachineGuidFromRegistry()
        {
            const string KEY_WOW64_64KEY = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Cryptography";
            const string valueName = "MachineGuid";

            var empty = Guid.Empty;
            // The value is read with the text of Guid.Empty as its default, and trailing null
            // characters are trimmed before parsing.
            var uniqId = ((string)RegistryHelper.GetRegistryValueEx(KEY_WOW64_64KEY, valueName, empty.ToString())).TrimEnd('\0');

            var idBytes = Guid.Parse(uniqId).ToByteArray();
            var result = new byte[8];
            // Keeps the first 8 of the GUID's 16 bytes so the result fits the CPUId slot.
            Array.Copy(idBytes, result, result.Length);

            return result;
        }

        private static string GetProperty(ManagementBaseObject o)
        {
            if (o != null)
            {
                var propertyData = o.Properties["processorID"];
                if (propertyData != null && propertyData.Value != null)
                {
                    return propertyData.Value.ToString();
                }
            }
            return "";
        }

        public override string ToString()
        {
            return Convert.ToBase64String(ToByteArray());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MachineData);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public bool Equals(MachineData other)
        {
            if (other == null) return false;
            // Two machines match when OSKey is equal and at least one of CPUId or HardwareKey is
            // equal, so one hardware part may change without breaking the match.
            return OSKey.SequenceEqual(other.OSKey)
                   &&
                   (CPUId.SequenceEqual(other.CPUId)
                   ||
                   HardwareKey.SequenceEqual(other.HardwareKey));
        }

        public byte[] ToByteArray()
        {
            // The offsets are fixed, so the result only lines up with FromByteArray when the parts
            // are 16, 6 and 8 bytes long.
            var result = new byte[OSKey.Length + HardwareKey.Length + CPUId.Length];
            OSKey.CopyTo(result, 0);
            HardwareKey.CopyTo(result, 16);
            CPUId.CopyTo(result, 22);
            return result;
        }

        public string ToUserString()
        {
            return string.Format("CPU: {0} MAC: {1} OS: {2}", Convert.ToBase64String(CPUId),
                Convert.ToBase64String(HardwareKey), Encoding.Unicode.GetString(OSKey));
        }

        /// <summary>
        /// Parses pairs of hex digits, so "BFEBFBFF" gives 0xBF, 0xEB, 0xFB, 0xFF. An odd length
        /// returns null, an empty string returns an empty array, and a non-hex pair makes
        /// Convert.ToByte throw.
        /// </summary>
        private static byte[] GetByteArrayFromHex(string s)
        {
            //no result if length is odd number. 
            if ((s.Length % 2) > 0) return null;

            s = s.ToUpperInvariant();
            var array = new byte[s.Length / 2];
            for (var i = 0; i < array.Length; i++)
            {
                array[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
            }
            return array;
        }

        public static MachineData FromByteArray(byte[] machineDataArray)
        {
            // Null or empty input returns null. Any other input must hold at least 30 bytes, which
            // are read in the same order that ToByteArray writes them.
            if (machineDataArray == null || machineDataArray.Length == 0) return null;
            var result = new MachineData();
            result.OSKey = new byte[16];
            result.HardwareKey = new byte[6];
            result.CPUId = new byte[8];

            Array.Copy(machineDataArray, 0, result.OSKey, 0, result.OSKey.Length);
            Array.Copy(machineDataArray, result.OSKey.Length, result.HardwareKey, 0, result.HardwareKey.Length);
            Array.Copy(machineDataArray, result.OSKey.Length + result.HardwareKey.Length, result.CPUId, 0, result.CPUId.Length);
            return result;
        }

        public static MachineData FromString(string machineDataString)
        {
            // Inverse of ToString: decodes the Base64 text and splits it back into the 30-byte
            // layout.
            return FromByteArray(Convert.FromBase64String(machineDataString));
        }
    }
}
