using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Accessors;

namespace NormeRex.Data
{
    /// <summary>
    /// Trivial helper-class for serializing and deserializing an object
    /// </summary>
    public static partial class ModelSerializer
    {
        #region Private Const Fields
        
        /// <summary>The number of milliseconds to wait before retrying file operations</summary>
        private const int IO_DELAY_TIME = 500;

        /// <summary>The error code for File in Use</summary>
        private const int FILE_LOCKED_ERROR_CODE = 32;

        #endregion

        #region Clone Method

        /// <summary>Returns a clone of the specified object</summary>
        /// <typeparam name="T">The type of the object to be cloned</typeparam>
        /// <param name="original">The object to be serialized</param>
        /// <param name="suppressErrors">Whether or not to throw exceptions on error</param>
        public static T Clone<T>(this T original, Boolean suppressErrors = false)
        {
            try
            {
                // A null original short-circuits to default(T) without serializing; any other
                // value makes a full XML round trip, so only members XmlSerializer writes (public
                // read/write fields and properties) survive in the copy.
                T output = (original != null) ? DeserializeString<T>(SerializeToString(original)) : default(T);

                return output;
            }
            catch(Exception)
            {
                // With suppressErrors a failed round trip returns default(T), which callers cannot
                // tell apart from cloning a null original.
                if(suppressErrors)
                {
                    return default(T);
                }

                //Throw again
                throw;
            }
        }

        #endregion

        #region Convert Method

        /// <summary>Serialize one object and deserialize it as another</summary>
        /// <typeparam name="T1">The Type to serialize from</typeparam>
        /// <typeparam name="T2">The Type to return</typeparam>
        /// <param name="dataToCopy">The object to copy</param>
        /// <param name="suppressErrors">Whether or not to throw exceptions on error</param>
        public static T2 Convert<T1, T2>(T1 dataToCopy, Boolean suppressErrors = false)
        {
            try
            {
                // T1 and T2 only need to agree on the XML shape: the root element name and member
                // names decide what T2 picks up, and members of T1 with no match in T2 are dropped
                // without error.
                T2 outputData = DeserializeString<T2>(SerializeToString(dataToCopy));

                return outputData;
            }
            catch(Exception)
            {
                // As with Clone, a suppressed failure yields default(T2), the same result as a
                // null or whitespace-only serialized text.
                if(suppressErrors)
                {
                    return default(T2);
                }

                //Rethrow
                throw;
            }
        }
        
        #endregion

        #region SerializeToFile Method
        
        /// <summary>Serialize the specified object to an XML file</summary>
        /// <typeparam name="T">The type of the object to write</typeparam>
        /// <param name="dataToSerialize">The data to serialize to the file</param>
        /// <param name="filePathOutput">The output file path</param>
        /// <param name="suppressErrors">Whether or not to throw any exceptions</param>
        public static bool SerializeToFile<T>(T dataToSerialize, String filePathOutput, Boolean suppressErrors)
        {
            try
            {
                // Exceptions from opening the file, including the retry giving up on a locked
                // file, and from serializing all land here, so false means any of them when errors
                // are suppressed.
                return SerializeToFile(dataToSerialize, filePathOutput);
            }
            catch(Exception)
            {
                if(suppressErrors)
                {
                    return false;
                }

                //Rethrow so we can see the actual details of the exception
                throw;
            }
        }
        
        /// <summary>Serialize the specified object to an XML file</summary>
        /// <typeparam name="T">The type of the object to write</typeparam>
        /// <param name="dataToSerialize">The data to serialize to the file</param>
        /// <param name="filePathOutput">The output file path</param>
        public static Boolean SerializeToFile<T>(T dataToSerialize, String filePathOutput)
        {
            // The writer settings are built fresh on every call, so one caller cannot change them
            // for another.
            XmlWriterSettings xmlSettings = GetWriterSettings();

         //NO USING HERE
            Stream            writeStream = CallRepeater<Stream>(CreateFileStream, filePathOutput);

            //Try using this
            try
            {
                //Serialize
                SerializeToStream(dataToSerialize, writeStream, xmlSettings, XmlSerializerNamespacesCache.CachedNamespaces);

                //The write was successful
                return true;
            }
            finally
            {
                //Be sure to dispose of the stream
                {
                    // Disposing the file stream releases the FileShare.None lock taken when the
                    // file was created; a failed serialize still leaves a truncated or partial
                    // file behind, because FileMode.Create already emptied it.
                    writeStream?.Dispose();
                }
            }
        }

        #endregion
        
        #region SerializeToStream Method

        /// <summary>Serialize the specified object to the provided stream</summary>
        /// <typeparam name="T">The type of the object to write</typeparam>
        /// <param name="dataToSerialize">The data to serialize to the file</param>
        /// <param name="writeStream">The stream to write to</param>
        public static void SerializeToStream<T>(T dataToSerialize, Stream writeStream)
        {
            XmlWriterSettings xmlSettings = GetWriterSettings();

            // The caller keeps ownership of writeStream; the XmlWriter is disposed after writing,
            // and with the default CloseOutput of false this leaves the stream open.
            SerializeToStream(dataToSerialize, writeStream, xmlSettings, XmlSerializerNamespacesCache.CachedNamespaces);
        }
        
        #endregion

        #region SerializeToString Method
        
        /// <summary>Serialize the specified object to an XML node format</summary>
        /// <typeparam name="T">The type of the object to write</typeparam>
        /// <param name="dataToSerialize">The data to serialize to the file</param>
        public static String SerializeToNodeString<T>(T dataToSerialize)
        {
            // Node settings differ from the default ones only by leaving out the XML declaration,
            // so the text can be embedded inside another document.
            XmlWriterSettings xmlNodeSettings = GetXmlNodeWriterSettings();

            // Create an XmlSerializerNamespaces object.
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

            //Add an empty namespace and empty value
            ns.Add("", "");

            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding the
            // xsi and xsd namespace declarations to the root element.
            return SerializeToString(dataToSerialize, xmlNodeSettings, ns);
        }

        /// <summary>Serialize the specified object to an XML string</summary>
        /// <typeparam name="T">The type of the object to write</typeparam>
        /// <param name="dataToSerialize">The data to serialize to the file</param>
        public static String SerializeToString<T>(this T dataToSerialize)
        {
            XmlWriterSettings xmlSettingsDefault = GetWriterSettings();
            
            // The text keeps the XML declaration, which is what DeserializeString expects when
            // Clone and Convert read it back.
            return SerializeToString(dataToSerialize, xmlSettingsDefault, XmlSerializerNamespacesCache.CachedNamespaces);
        }
        
        #endregion

        #region Private Helpers

        /// <summary>Gets the settings that we use for writing to file by default</summary>
        private static XmlWriterSettings GetWriterSettings()
        {
            // NewLineHandling.Replace normalizes line breaks in text content to the writer's
            // newline characters, so values containing CR or LF may come back with different line
            // endings.
            XmlWriterSettings xmlSettings = new XmlWriterSettings
            {
                Indent           = true,
                ConformanceLevel = ConformanceLevel.Document,
                NamespaceHandling = NamespaceHandling.OmitDuplicates,
                NewLineHandling = NewLineHandling.Replace,
            };

            return xmlSettings;
        }

        /// <summary>Gets the settings that we use for writing an XML node by default</summary>
        private static XmlWriterSettings GetXmlNodeWriterSettings()
        {
            XmlWriterSettings xmlSettings = new XmlWriterSettings
            {
                Indent           = true,
                ConformanceLevel = ConformanceLevel.Document,
                NamespaceHandling = NamespaceHandling.OmitDuplicates,
                NewLineHandling = NewLineHandling.Replace,
                OmitXmlDeclaration = true
            };

            return xmlSettings;
        }

        /// <summary>Serialize the specified object to an XML string</summary>
        /// <typeparam name="T">The type of the object to write</typeparam>
        /// <param name="dataToSerialize">The data to serialize to the file</param>
        /// <param name="xmlWriterSettings">The settings that should be used to create the XML for this object</param>
        /// <param name="namespaces">The important namespaces and prefixes to use for this object</param>
        private static String SerializeToString<T>(T dataToSerialize, XmlWriterSettings xmlWriterSettings, XmlSerializerNamespaces namespaces = null)
        {
            //Create a memory stream
            using(MemoryStream ms = new MemoryStream())
            {
                // The reader is created before anything is written, but it reads nothing until
                // ReadToEnd, after the seek back to the start.
                using(StreamReader streamToRead = new StreamReader(ms, Encoding.UTF8))
                {
                    //Serialize the object
                    SerializeToStream(dataToSerialize, ms, xmlWriterSettings, namespaces);

                    //Restart to the top of the stream
                    Int64 newPosition = ms.Seek(0, SeekOrigin.Begin);

                    // ReadToEnd reads from position 0, so the text includes whatever preamble the
                    // writer emitted; StreamReader detects a UTF-8 BOM and drops it rather than
                    // returning it as a character.
                    string xmlContents = streamToRead.ReadToEnd();

                    return xmlContents;
                }
            }
        }

        /// <summary>Serialize the specified object to the provided stream</summary>
        /// <typeparam name="T">The type of the object to write</typeparam>
        /// <param name="dataToSerialize">The data to serialize to the file</param>
        /// <param name="writeStream">The stream to write to</param>
        /// <param name="xmlWriterSettings">The settings that should be used to create the XML for this object</param>
        /// <param name="namespaces">The important namespaces and prefixes to use for this object</param>
        private static void SerializeToStream<T>(T dataToSerialize, Stream writeStream, XmlWriterSettings xmlWriterSettings, XmlSerializerNamespaces namespaces = null)
        {
            //Reference:
            // https://www.codeproject.com/Questions/336748/Conversion-did-not-complete-in-the-timeout-period

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

         //NO USING HERE
            XmlWriter     writer        = XmlWriter.Create(writeStream, xmlWriterSettings);

            //Try using this
            try
            {
                //Serialize
                xmlSerializer.Serialize(writer, dataToSerialize, namespaces);

                //Flush to write to stream
                writer.Flush();
            }
            finally
            {
                //Be sure to dispose
                {
                    // The writer is disposed even when Serialize throws, so buffered output is
                    // flushed or dropped before the caller touches the stream again.
                    writer?.Dispose();
                }
            }
        }

        #endregion
    }
}
