using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NormeRex.Scripting.Events.Exceptions
{
	/// <summary>
	/// The exception that is thrown when provided report item cannot be used to be included in current report.
	/// </summary>
	[Serializable]
	public class InvalidReportItemSettingsException : Exception
	{
		/// <summary>
		/// Instantiates a new instance of <see cref="InvalidReportItemSettingsException"/> class.
		/// </summary>
		public InvalidReportItemSettingsException()
		{
		}

		/// <summary>
		/// Instantiates a new instance of <see cref="InvalidReportItemSettingsException"/> class
		/// with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public InvalidReportItemSettingsException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Instantiates a new instance of <see cref="InvalidReportItemSettingsException"/> class
		/// with a specified error message and a reference to the innter exception
		/// that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">
		/// The exception that is the cause of the current exception, or a null reference
		/// if no inner exception is specified.
		/// </param>
		public InvalidReportItemSettingsException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// When overriden in a derived class returns <see cref="SerializationInfo"/> with data
		/// about the exception being thrown.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public InvalidReportItemSettingsException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Gets a <see cref="SerializationInfo"/> with data about the exception being thrown.
		/// </summary>
		/// <param name="info">
		/// The object that holds the serialized object data.
		/// </param>
		/// <param name="context">The contextual information about the source or destination.</param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The class adds no fields, so nothing beyond the base exception state is serialised.
			// If fields are ever added, they must be written here and read back in the
			// serialisation constructor, or they will be lost across remoting or serialisation
			// boundaries.
			base.GetObjectData(info, context);
		}
	}
}
