// Stand-in for Syncfusion.Compression.Base (not served): the zip archive members our code uses, written and read
// by SharpZipLib (password-protected entries with WinZip AES or ZipCrypto encryption).
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Syncfusion.Compression
{
    public enum EncryptionAlgorithm
    {
        None,
        ZipCrypto,
        AES128,
        AES192,
        AES256,
    }
}

namespace Syncfusion.Compression.Zip
{
    public class ZipArchiveItem
    {
        internal ZipArchiveItem(string itemName, Stream dataStream)
        {
            ItemName = itemName;
            DataStream = dataStream;
        }

        public string ItemName { get; }

        public Stream DataStream { get; }
    }

    public class ZipArchive : IDisposable
    {
        private readonly List<string> files = new List<string>();
        private readonly List<ZipArchiveItem> items = new List<ZipArchiveItem>();
        private string password;
        private EncryptionAlgorithm algorithm;

        public ZipArchiveItem[] Items => items.ToArray();

        public void AddFile(string fileName) => files.Add(fileName);

        public void Protect(string password, EncryptionAlgorithm algorithm)
        {
            this.password = password;
            this.algorithm = algorithm;
        }

        public void Save(Stream stream, bool closeStream)
        {
            var zip = new ZipOutputStream(stream) { IsStreamOwner = closeStream };
            if (algorithm != EncryptionAlgorithm.None && !string.IsNullOrEmpty(password))
                zip.Password = password;
            foreach (var file in files)
            {
                var entry = new ZipEntry(Path.GetFileName(file)) { DateTime = File.GetLastWriteTime(file) };
                if (zip.Password != null)
                    entry.AESKeySize = algorithm == EncryptionAlgorithm.AES128 ? 128 : algorithm == EncryptionAlgorithm.AES192 ? 192 : algorithm == EncryptionAlgorithm.AES256 ? 256 : 0;
                zip.PutNextEntry(entry);
                using (var source = File.OpenRead(file))
                    source.CopyTo(zip);
                zip.CloseEntry();
            }
            zip.Finish();
            if (closeStream)
                zip.Dispose();
        }

        public void Open(Stream stream, bool closeStream, string password)
        {
            var zip = new ZipFile(stream, !closeStream);
            try
            {
                zip.Password = password;
                foreach (ZipEntry entry in zip)
                {
                    if (!entry.IsFile)
                        continue;
                    var data = new MemoryStream();
                    using (var source = zip.GetInputStream(entry))
                        source.CopyTo(data);
                    data.Position = 0;
                    items.Add(new ZipArchiveItem(entry.Name, data));
                }
            }
            finally
            {
                zip.Close();
            }
        }

        public void Dispose()
        {
            foreach (var item in items)
                item.DataStream.Dispose();
            items.Clear();
            files.Clear();
        }
    }
}
