/*
 * Loads an embedded resource once, in the static constructor, into a shared byte array, then reads
 * length-prefixed UTF-16 strings from it by byte offset and interns each one.
 */
using System;
using System.Text;

using System.Reflection;
using System.IO;

namespace Resources
{
    internal class ResourceStrings
    {
        internal static readonly byte[] ResourceBytes;
        static ResourceStrings()
        {
            if (ResourceBytes == null)
            {
                // The resource name is kept as Base64 and turned back into UTF-8 text before the
                // lookup.
                string resourceName = "RExvZ3Mk";
                byte[] nameBytes = System.Convert.FromBase64String(resourceName);
                resourceName = System.Text.Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
                System.IO.Stream resourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                ResourceBytes = c5279876371e12c7d83af5fa8f8dce5f7.cdc20cb00d4afc5a87022073ff893e5ab(97L, resourceStream);
            }
        }

        internal static string ReadEncodedString(int index)
        {
            int length = 0;
            // The first byte sets the prefix size: top bit clear gives a one-byte length up to
            // 127, bits 10 a two-byte 14-bit length, bits 11 a four-byte 30-bit length; 0x81 0x02
            // yields 258.
            if ((ResourceBytes[index] & 128) == 0)
            {
                length = ResourceBytes[index];
                index++;
            }
            else if ((ResourceBytes[index] & 64) == 0)
            {
                length = (ResourceBytes[index] & -129 /* 0x7F */) << 8;
                length |= ResourceBytes[index + 1];
                index += 2;
            }
            else
            {
                length = (ResourceBytes[index] & -193 /* 0x3F */) << 24;
                length |= ResourceBytes[index + 1] << 16;
                length |= ResourceBytes[index + 2] << 8;
                length |= ResourceBytes[index + 3];
                index += 4;
            }
            if (length < 1)
                return string.Empty;

            // Length counts bytes, so 258 bytes become 129 UTF-16 characters.
            string text = System.Text.Encoding.Unicode.GetString(ResourceBytes, index, length);

            return string.Intern(text);
        }
    }
}
