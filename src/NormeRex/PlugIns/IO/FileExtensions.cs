/*
 * Reads an IFile either as deserialized data or as text, using the file's own methods rather than
 * an IProtectedFileOperations. Both methods check that the file exists first. They then open a
 * read stream and wrap any failure during reading in an ArgumentException that names the file.
 */
using System;
using System.IO;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.IO
{
    public static class FileExtensions
    {
        public static T Deserialize<T>(this IFile file)
        {
            // This check runs outside the try, so a missing file surfaces as FileNotFoundException
            // and is not wrapped in ArgumentException.
            assert_fileExists(file);

            try
            {
                using (var stream = file.OpenRead())
                    return stream.DeserializeStream<T>();
            }
            catch (Exception e)
            {
                // The original stream or deserializer error is kept as the inner exception.
                throw new ArgumentException("Can not deserialize " + file.Name, e);
            }
        }

        public static string ReadText(this IFile file)
        {
            assert_fileExists(file);

            try
            {
                using (var stream = file.OpenRead())
                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
            catch (Exception e)
            {
                throw new ArgumentException("Can not read " + file.Name, e);
            }
        }

        private static void assert_fileExists(IFile file)
        {
            if (!file.Exists())
                throw new FileNotFoundException("Can not load file " + file.Name, file.Name);
        }
    }
}
