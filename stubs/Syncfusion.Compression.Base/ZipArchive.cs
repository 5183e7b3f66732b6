// Stand-in for Syncfusion.Compression.Zip's ZipArchive (not served by any registry): the members our code calls
// (FileCompression), with the archive written and read by SharpZipLib; a protected archive is AES-encrypted.
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Syncfusion.Compression
{
    /// <summary>How the entries of a protected archive are encrypted.</summary>
    public enum EncryptionAlgorithm
    {
        None,
        ZipCrypto,
        AES128,
        AES192,
        AES256
    }
}

namespace Syncfusion.Compression.Zip
{
    /// <summary>One entry of an archive: its name and its data.</summary>
    public class ZipArchiveItem : IDisposable
    {
        internal ZipArchiveItem(string itemName, Stream dataStream)
        {
            ItemName = itemName;
            DataStream = dataStream;
        }

        public string ItemName { get; }

        public Stream DataStream { get; }

        public void Dispose() => DataStream.Dispose();
    }

    /// <summary>
    /// A zip archive built from files (<see cref="AddFile" />) and saved, or opened from a stream; <see cref="Protect" />
    /// sets the password and encryption of the entries saved.
    /// </summary>
    public class ZipArchive : IDisposable
    {
        private readonly List<ZipArchiveItem> items = new List<ZipArchiveItem>();
        private string password;
        private EncryptionAlgorithm encryption;

        public ZipArchiveItem[] Items => items.ToArray();

        /// <summary>Adds the file under its own name (without its folder).</summary>
        public ZipArchiveItem AddFile(string fileName)
        {
            var item = new ZipArchiveItem(Path.GetFileName(fileName), new MemoryStream(File.ReadAllBytes(fileName)));
            items.Add(item);
            return item;
        }

        public void Protect(string password, EncryptionAlgorithm algorithm)
        {
            this.password = password;
            encryption = algorithm;
        }

        public void Save(Stream stream, bool closeStream)
        {
            var zip = new ZipOutputStream(stream) { IsStreamOwner = closeStream };
            if (!string.IsNullOrEmpty(password) && encryption != EncryptionAlgorithm.None)
                zip.Password = password;
            foreach (var item in items)
            {
                var entry = new ZipEntry(ZipEntry.CleanName(item.ItemName)) { DateTime = DateTime.Now };
                if (zip.Password != null)
                    entry.AESKeySize = KeySize(encryption);
                zip.PutNextEntry(entry);
                item.DataStream.Position = 0;
                item.DataStream.CopyTo(zip);
                zip.CloseEntry();
            }

            zip.Finish();
            if (closeStream)
                zip.Dispose();
        }

        /// <summary>Reads every entry of the archive in the stream; a wrong password fails as the library's reader does.</summary>
        public void Open(Stream stream, bool closeStream, string password)
        {
            using (var zip = new ZipFile(stream, !closeStream))
            {
                if (!string.IsNullOrEmpty(password))
                    zip.Password = password;
                foreach (ZipEntry entry in zip)
                {
                    if (!entry.IsFile)
                        continue;
                    var data = new MemoryStream();
                    using (var input = zip.GetInputStream(entry))
                        input.CopyTo(data);
                    data.Position = 0;
                    items.Add(new ZipArchiveItem(entry.Name, data));
                }
            }
        }

        public void Dispose()
        {
            foreach (var item in items)
                item.Dispose();
            items.Clear();
        }

        private static int KeySize(EncryptionAlgorithm algorithm)
        {
            switch (algorithm)
            {
                case EncryptionAlgorithm.AES128: return 128;
                case EncryptionAlgorithm.AES192: return 192;
                case EncryptionAlgorithm.AES256: return 256;
                default: return 0;
            }
        }
    }
}
