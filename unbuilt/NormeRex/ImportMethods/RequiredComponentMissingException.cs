/*
 * Defines a serializable exception that carries a ProgId string and a list of validation errors
 * alongside its message and optional inner exception. Only the two longer constructors set these
 * fields; the other three leave them null. GetObjectData stores both under fixed keys before the
 * base data, and the protected constructor restores them from the same keys.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeRex.Data;
using NormeRex.Data.Xml;
using static System.String;

namespace NormeRex.ImportMethods
{
	[Serializable]
	public class RequiredComponentMissingException : Exception
	{
		private readonly string _progId;
		private readonly IList<string> _validationErrors;

		public RequiredComponentMissingException()
		{
		}

		public RequiredComponentMissingException(string message)
			: base(message)
		{
		}

		public RequiredComponentMissingException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public RequiredComponentMissingException(string message, string progId, IList<string> validationErrors)
			: base(message)
		{
			_progId = progId;
			// The list is kept by reference, so later changes the caller makes to it show through
			// ValidationErrors.
			_validationErrors = validationErrors;
		}

		public RequiredComponentMissingException(string message, string progId, IList<string> validationErrors, Exception innerException)
			: base(message, innerException)
		{
			_progId = progId;
			_validationErrors = validationErrors;
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		protected RequiredComponentMissingException(
			SerializationInfo info,
			StreamingContext context)
			: base(info, context)
		{
			_progId = info.GetString("ProgId");
			// A null list is stored as null and comes back as null. A missing key makes GetValue
			// throw SerializationException.
			_validationErrors = (IList<string>)info.GetValue("ValidationErrors", typeof(IList<string>));
		}

		public string ProgId
		{
			get { return _progId; }
		}

		public IList<string> ValidationErrors
		{
			get { return _validationErrors; }
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			info.AddValue("ProgId", ProgId);
			// The value is stored with declared type IList<string>, and its concrete list type
			// must itself be serializable for the formatter to write it.
			info.AddValue("ValidationErrors", ValidationErrors, typeof(IList<string>));

			base.GetObjectData(info, context);
		}
	}
}
