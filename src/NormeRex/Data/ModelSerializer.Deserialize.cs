using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;

namespace NormeRex.Data
{
    /// <summary>
    /// Trivial helper-class for serializing and deserializing an object
    /// </summary>
    public static partial class ModelSerializer
    {
        #region DeserializeFile Method

        /// <summary>Deserializes the object at the specified location</summary>
        /// <typeparam name="T">The type of the object to read from the file</typeparam>
        /// <param name="filePath">The location of the file to deserialize</param>
        public static T DeserializeFile<T>(this String filePath)
        {
            return DeserializeFile<T>(filePath, false);
        }

        /// <summary>Deserializes the object at the specified location</summary>
        /// <typeparam name="T">The type of the object to read from the file</typeparam>
        /// <param name="filePath">The location of the file to deserialize</param>
        /// <param name="suppressErrors">Whether or not to suppress any exceptions</param>
        public static T DeserializeFile<T>(this String filePath, Boolean suppressErrors)
        {
            // A missing file returns default(T) whether or not errors are suppressed, so a missing
            // file and an empty read look the same to the caller.
            if(!File.Exists(filePath))
            {
                return default(T);
            }

            // Opening happens inside the reader factory, so a lock timeout or open failure goes
            // through the same suppressErrors handling as a parse failure.
            return ReadAndDeserialize<StreamReader, T>(Deserialize<T>, () => new StreamReader(OpenFileStream(filePath)), suppressErrors);
        }
        
        /// <summary>
        /// Returns the stream we should use to read from the source file
        /// </summary>
        private static Stream OpenFileStream(String filePath)
        {
            return CallRepeater<Stream>(OpenReadFileStream, filePath);
        }
        
        #endregion

        #region DeserializeString Method

        /// <summary>Deserializes the object from the specified string</summary>
        /// <typeparam name="T">The type of the object to read from the string</typeparam>
        /// <param name="xml">The XML text to deserialize</param>
        public static T DeserializeString<T>(this String xml)
        {
            return DeserializeString<T>(xml, false);
        }
        
        /// <summary>Deserializes the object from the specified string</summary>
        /// <typeparam name="T">The type of the object to read from the string</typeparam>
        /// <param name="xmlText">The XML text to deserialize</param>
        /// <param name="suppressErrors">Whether or not to suppress any exceptions</param>
        public static T DeserializeString<T>(this String xmlText, Boolean suppressErrors)
        {
            // Null, empty and whitespace-only text return default(T) before any parsing, so none
            // of them ever throws.
            if(String.IsNullOrWhiteSpace(xmlText)) { return default(T); }

            return ReadAndDeserialize<StringReader, T>(Deserialize<T>, () => new StringReader(xmlText), suppressErrors);
        }
        
        #endregion

        #region DeserializeStream Method

        //Reference:
        // https://msdn.microsoft.com/en-us/library/system.io.streamreader(v=vs.110).aspx
        // CodeStash - StreamReaderAsString

        /// <summary>Deserializes the object from the provided stream</summary>
        /// <typeparam name="T">The type of the object to read from the stream</typeparam>
        /// <param name="stream">The stream to deserialize from</param>
        public static T DeserializeStream<T>(this Stream stream)
        {
            return DeserializeStream<T>(stream, false);
        }

        /// <summary>Deserializes the object from the provided stream</summary>
        /// <typeparam name="T">The type of the object to read from the stream</typeparam>
        /// <param name="stream">The stream to deserialize from</param>
        /// <param name="suppressErrors">Whether or not to suppress any exceptions</param>
        public static T DeserializeStream<T>(this Stream stream, Boolean suppressErrors)
        {
            // Detecting the encoding from the byte order mark lets UTF-16 or UTF-8 input with a
            // BOM be read correctly. Disposing the reader also closes the caller's stream.
            return ReadAndDeserialize<StreamReader, T>(Deserialize<T>, () => new StreamReader(stream, true), suppressErrors);
        }

        #endregion

        #region Private Helpers
        
        /// <summary>Deserializes the object from the specified Text-Reader statement - whether from a file, string, or whatever</summary>
        /// <typeparam name="T">The type of the object to read from the stream</typeparam>
        /// <param name="textReader">A TextReader encapsulates the source from which to deserialize the object</param>
        private static T Deserialize<T>(TextReader textReader)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

            return (T) xmlSerializer.Deserialize(textReader);
        }

        /// <summary>Helper function used when reading and opening the specified source, suppressErrors - whether or not to throw exceptions</summary>
        private static TReturn ReadAndDeserialize<TReader, TReturn>(Func<TReader, TReturn> deserialize, Func<TReader> createReadStream, Boolean suppressErrors) where TReader : IDisposable
        {
            //Try to open the file
            try
            {
                // The reader is disposed even when deserializing throws, so a file stream opened
                // by the factory is released before any rethrow.
                using(TReader textReader = createReadStream())
                {
                    return deserialize(textReader);
                }
            }
            catch(Exception)
            {
                //Was there an exception that we're supposed to ignore?
                if(suppressErrors)
                {
                    // The exception, including one thrown while creating the reader, is swallowed;
                    // default(TReturn) is null for reference types.
                    return default(TReturn); 
                }

                //Rethrow exception
                throw;
            }
        }

        /// <summary>A safeguard against locked files; Repeats this procedure if the stream is locked and we haven't timed out</summary>
        /// <typeparam name="T">The Type of the object to create</typeparam>
        /// <param name="createStream">The function to use to call</param>
        /// <param name="filePath">The paramter to pass to the function</param>
        private static T CallRepeater<T>(Func<String, T> createStream, String filePath) where T : class
        {
            Int32 attempt = 0;
            while(true)
            {
                try
                {
                    // A null delegate returns null instead of throwing, so callers must handle a
                    // null stream.
                    return createStream?.Invoke(filePath);
                }
                catch(DirectoryNotFoundException)
                {
                    //This is a fatal error
                    throw;
                }
                catch(IOException)
                {
                    //Are we giving up now?
                    if(attempt > 3)
                    {
                        // The check happens before sleeping, so attempts 0 to 3 retry and the
                        // fifth failure rethrows. The waits are 500, 1000, 2000 and 4000 ms, about
                        // 7.5 seconds in total.
                        throw;
                    }
                    else if(Marshal.GetLastWin32Error() != FILE_LOCKED_ERROR_CODE)
                    {
                        //This exception is one we didn't expect; We should re-throw
                        throw;
                    }
                    else
                    {
                        //This is exactly the exception that we were expecting; Let's try again in a bit with an exponential backoff
                        Thread.Sleep(IO_DELAY_TIME * ((Int32)Math.Pow(2, attempt)));
                        // Error 32 is the Win32 sharing-violation code; any other IOException goes
                        // straight to the caller without a retry.
                        attempt++;
                    }
                }
            }
        }

        /// <summary>Creates a file and returns a stream that we can write to</summary>
        private static Stream CreateFileStream(String openPath)
        {
            // FileShare.None keeps any other process, readers included, from opening the file
            // while it is being written, which is the lock the retry loop waits on.
            Stream outputStream = new FileStream(openPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);

            return outputStream;
        }
        
        /// <summary>Opens a file and returns the read-only stream</summary>
        /// <param name="openPath">The location of the file to open</param>
        private static Stream OpenReadFileStream(String openPath)
        {
            //https://social.msdn.microsoft.com/Forums/en-US/cf6b9fcc-53a5-467a-a16b-015113db6981/how-can-i-release-the-lock-of-an-ioexception-this-file-is-in-use?forum=csharpgeneral
            FileStream outputStream = new FileStream(openPath, FileMode.Open, FileAccess.Read, FileShare.Read);

            // FileShare.Read lets other readers open the file at the same time, but a writer
            // opening it with FileShare.None still fails until this stream is closed.
            return outputStream;
        }

        #endregion
    }
}
