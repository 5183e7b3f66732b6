/*
 * Copies, converts, saves and loads objects as XML through XmlSerializer. Every write goes through
 * WriteXml with indented writer settings, to a file, a caller's stream or an in-memory buffer that
 * is read back as a string. Clone and Convert round-trip an object through such a string. Reads
 * wrap a file, string or stream in a reader that ReadAndDispose hands to ReadXml, then disposes,
 * optionally turning any exception into the default value. File opens go through InvokeWithRetry.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using App;

namespace NormeRex.Data.Persistence
{
	public static partial class NormeRexObjectSerializer
	{
		public static T Clone<T>(T original, bool suppressErrors = false)
		{
			try
			{
				return original != null
						? DeserializeString<T>(SerializeToString(original))
						: default;
			}
			catch (Exception)
			{
				if (suppressErrors)
					return default;

				throw;
			}
		}

		public static T2 Convert<T1, T2>(T1 dataToCopy, bool suppressErrors = false)
		{
			try
			{
				// Works when the XML written for T1 deserializes as T2, which needs the same root
				// element name and compatible members; otherwise the call throws or, with
				// suppressErrors, returns default.
				return DeserializeString<T2>(SerializeToString(dataToCopy));
			}
			catch (Exception)
			{
				if (suppressErrors)
					return default;

				throw;
			}
		}

		public static bool SerializeToFile<T>(
			T dataToSerialize,
			string filePathOutput,
			bool suppressErrors
		)
		{
			try
			{
				return SerializeToFile(dataToSerialize, filePathOutput);
			}
			catch (Exception)
			{
				if (suppressErrors)
					return false;

				throw;
			}
		}

		/// <summary>Writes the serialization stream into the file.
		/// @remarks Returns if path was written to successfully.</summary>
		public static bool SerializeToFile<T>(T dataToSerialize, string filePathOutput)
		{
			// CreateFileStream truncates or creates the file and opens it exclusively, so a
			// concurrent reader triggers the sharing-violation wait in InvokeWithRetry.
			Stream serializationStream = InvokeWithRetry<Stream>(
				CreateFileStream<T>,
				filePathOutput
			);

			using (serializationStream)
			{
				WriteXml(
					dataToSerialize,
					CreateWriterSettings(),
					serializationStream,
					global::Accessors.XmlSerializerNamespacesCache.CachedNamespaces
				);
				// Any failure escapes as an exception, so this method returns true or throws.
				return true;
			}
		}

		public static void SerializeToStream<T>(T dataToSerialize, Stream writeStream)
		{
			WriteXml(
				dataToSerialize,
				CreateWriterSettings(),
				writeStream,
				global::Accessors.XmlSerializerNamespacesCache.CachedNamespaces
			);
		}

		private static XmlWriterSettings CreateWriterSettings()
		{
			return new XmlWriterSettings()
			{
				Indent = true,
				ConformanceLevel = ConformanceLevel.Document,
				NamespaceHandling = NamespaceHandling.OmitDuplicates,
				NewLineHandling = NewLineHandling.Replace
			};
		}

		private static XmlWriterSettings CreateNodeWriterSettings()
		{
			return new XmlWriterSettings()
			{
				Indent = true,
				ConformanceLevel = ConformanceLevel.Document,
				NamespaceHandling = NamespaceHandling.OmitDuplicates,
				NewLineHandling = NewLineHandling.Replace,
				OmitXmlDeclaration = true
			};
		}

		public static string SerializeToNodeString<T>(T dataToSerialize)
		{
			XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
			string defaultNamspace = "";
			// Mapping the empty prefix to the empty namespace stops XmlSerializer from adding the
			// xsi and xsd declarations to the root element.
			namespaces.Add(defaultNamspace, defaultNamspace); //to remove unwanted namespace.

			return SerializeWithSettings(
				dataToSerialize,
				CreateNodeWriterSettings(),
				namespaces
			);
		}

		public static string SerializeToString<T>(T dataToSerialize)
		{
			return SerializeWithSettings(
				dataToSerialize,
				CreateWriterSettings(),
				global::Accessors.XmlSerializerNamespacesCache.CachedNamespaces
			);
		}

		private static string SerializeWithSettings<T>(
			T dataToSerialize,
			XmlWriterSettings settings,
			XmlSerializerNamespaces namespaces = null
		)
		{
			Encoding encoding = Encoding.UTF8;

			using (MemoryStream byteProcessor = new MemoryStream())
			{
				using (StreamReader streamReader = new StreamReader(byteProcessor, encoding))
				{
					WriteXml(
						dataToSerialize,
						settings,
						byteProcessor,
						namespaces
					);
					// XmlWriter leaves the buffer position at its end and by default does not
					// close the stream. Rewinding lets ReadToEnd see the whole document instead of
					// nothing.
					long positionAfterSeek = byteProcessor.Seek(0, SeekOrigin.Begin);

					return streamReader.ReadToEnd();
				}
			}
		}

		private static void WriteXml<T>(
			T dataToSerialize,
			XmlWriterSettings settings,
			Stream writeStream,
			XmlSerializerNamespaces namespaces = null
		)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));

			using (
				XmlWriter xmlWriter = XmlWriter.Create(writeStream, settings)
			)
			{
				serializer.Serialize(
					xmlWriter,
					dataToSerialize,
					namespaces
				);
				xmlWriter.Flush();
			}
		}

		public static T DeserializeFile<T>(string filePath)
		{
			return DeserializeFile<T>(filePath, false);
		}

		public static T DeserializeFile<T>(string filePath, bool suppressErrors)
		{
			// A missing file yields default without an exception, even when suppressErrors is
			// false.
			if (!File.Exists(filePath))
				return default;

			return ReadAndDispose<StreamReader, T>(
				ReadXml<T>,
				() => new StreamReader(OpenReadStreamWithRetry(filePath)),
				suppressErrors
			);
		}

		private static Stream OpenReadStreamWithRetry(string filePath)
		{
			return InvokeWithRetry<Stream>(OpenReadStream, filePath);
		}

		public static T DeserializeString<T>(string xml)
		{
			return DeserializeString<T>(xml, false);
		}

		public static T DeserializeString<T>(string xmlText, bool suppressErrors)
		{
			// Null, empty or whitespace-only text yields default rather than an XML parse error.
			if (string.IsNullOrWhiteSpace(xmlText))
				return default;

			return ReadAndDispose<StringReader, T>(
				ReadXml<T>,
				() => new StringReader(xmlText),
				suppressErrors
			);
		}

		public static T DeserializeStream<T>(Stream stream)
		{
			return DeserializeStream<T>(stream, false);
		}

		public static T DeserializeStream<T>(Stream stream, bool suppressErrors)
		{
			// Disposing this reader also closes the caller's stream. Passing true lets a byte
			// order mark pick the encoding.
			return ReadAndDispose<StreamReader, T>(
				ReadXml<T>,
				() => new StreamReader(stream, true),
				suppressErrors
			);
		}

		private static T ReadAndDispose<TReader, T>(
			Func<TReader, T> read,
			Func<TReader> createReader,
			bool suppressErrors
		)
			where TReader : IDisposable
		{
			try
			{
				// The reader is created inside the try, so failures while opening the file,
				// including retries that give up, are suppressed too.
				var reader = createReader();

				using (reader)
				{
					return read(
						reader
					);
				} //Dispose
			}
			catch (Exception)
			{
				if (suppressErrors)
					return default;

				throw;
			}
		}

		private static T ReadXml<
			T
		>(TextReader reader)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			return (T)serializer.Deserialize(
				reader
			);
		}

		internal static Stream CreateFileStream<T>(
			string filePath
		)
		{
			// FileMode.Create overwrites an existing file, and FileShare.None keeps other openers
			// out until the stream is disposed.
			return new FileStream(
				filePath,
				FileMode.Create,
				FileAccess.ReadWrite,
				FileShare.None
			);
		}

		internal static Stream OpenReadStream(string filePath)
		{
			return new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		/// <summary>
		/// Win32 error code for a sharing violation, the only case in which InvokeWithRetry waits
		/// before retrying.
		/// </summary>
		private const int ErrorSharingViolation = 32;

		/// <summary>
		/// Base delay that InvokeWithRetry doubles per attempt.
		/// </summary>
		private const int RetryDelayMilliseconds = 500;
	}
}
