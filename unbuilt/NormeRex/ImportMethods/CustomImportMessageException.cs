/*
 * Exception type for import failures whose message is meant for the user; it adds no state, so
 * serialization only defers to Exception.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NormeRex.ImportMethods
{
	/// <summary>
	/// Exception thrown by the import methods to provide a user-readable error message.
	/// </summary>
	[Serializable()]
	public class CustomImportMessageException : Exception
	{
		public CustomImportMessageException()
		{ }

		public CustomImportMessageException(string message) : base(message)
		{ }

		public CustomImportMessageException(string message, Exception innerException) : base(message, innerException)
		{ }

		/// <summary>
		/// Deserialization constructor; the base class restores the message and the inner
		/// exception.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected CustomImportMessageException(SerializationInfo info, StreamingContext context) : base(info, context)
		{ }

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Rejects a null info before the base call and names the parameter in the
			// ArgumentNullException.
			if (info == null)
				throw new ArgumentNullException("info");

			base.GetObjectData(info, context);
		}
	}
}
