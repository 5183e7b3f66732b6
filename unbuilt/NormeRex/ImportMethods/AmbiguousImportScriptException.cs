/*
 * Exception that carries the candidate import scripts along with its message, and keeps that array
 * through binary serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NormeRex.ImportMethods
{
	[Serializable()]
	public class AmbiguousImportScriptException : Exception
	{
		public AmbiguousImportScriptException()
		{ }

		public AmbiguousImportScriptException(string message) : base(message)
		{ }

		public AmbiguousImportScriptException(string message, Exception innerException) : base(message, innerException)
		{ }

		/// <summary>
		/// The array is stored as given; the three plain constructors leave it null.
		/// </summary>
		public AmbiguousImportScriptException(string message, ImportScriptData[] importScriptFilePaths) : base(message)
		{
			_importScriptFilePaths = importScriptFilePaths;
		}

		public AmbiguousImportScriptException(string message, ImportScriptData[] importScriptFilePaths, Exception innerException) : base(message, innerException)
		{
			_importScriptFilePaths = importScriptFilePaths;
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected AmbiguousImportScriptException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Restores the array under the same key that GetObjectData writes, so the two key
			// names must stay equal or the lookup fails on deserialization.
			_importScriptFilePaths = (ImportScriptData[])info.GetValue("ImportScriptFilePaths", typeof(ImportScriptData[]));
		}

		private readonly ImportScriptData[] _importScriptFilePaths;

		public ImportScriptData[] ImportScriptFilePaths { get { return _importScriptFilePaths; } }

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			info.AddValue("ImportScriptFilePaths", ImportScriptFilePaths, typeof(ImportScriptData[]));
			// The base call adds the message and the rest of the Exception state after the script
			// array.
			base.GetObjectData(info, context);
		}
	}
}
