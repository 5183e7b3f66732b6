/*
 * Defines a serializable exception that carries a method name and a SupportedMeasurements value
 * alongside its message and optional inner exception. Only the two longer constructors set these
 * extra fields; the other three leave them unset. GetObjectData writes both fields under fixed
 * keys and then the base data, and the protected constructor reads the same keys back. The key
 * strings must stay identical in both places.
 */
using System;
using System.Runtime.Serialization;
using NormeRex.Data;
using NormeRex.Data.Xml;
using static System.String;

namespace NormeRex.ImportMethods
{
	[Serializable]
	public class MeasurementsIncompatibleException : Exception
	{
		private readonly string _methodName;
		private readonly SupportedMeasurements _actualMeasurements;

		public MeasurementsIncompatibleException()
		{
		}

		public MeasurementsIncompatibleException(string message)
			: base(message)
		{
		}

		public MeasurementsIncompatibleException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public MeasurementsIncompatibleException(string message, SupportedMeasurements actualMeasurements, string methodName)
			: base(message)
		{
			_actualMeasurements = actualMeasurements;
			_methodName = methodName;
		}

		public MeasurementsIncompatibleException(string message, SupportedMeasurements actualMeasurements, string methodName, Exception innerException)
			: base(message, innerException)
		{
			_actualMeasurements = actualMeasurements;
			_methodName = methodName;
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		protected MeasurementsIncompatibleException(
			SerializationInfo info,
			StreamingContext context)
			: base(info, context)
		{
			// GetValue and GetString throw SerializationException when a key is absent, so data
			// lacking these entries cannot be deserialized into this type.
			_actualMeasurements = (SupportedMeasurements) info.GetValue("ActualMeasurements", typeof(SupportedMeasurements));
			_methodName = info.GetString("MethodName");
		}

		public string MethodName
		{
			get { return _methodName; }
		}

		public SupportedMeasurements ActualMeasurements
		{
			get { return _actualMeasurements; }
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Checking before any AddValue call makes a null argument surface as
			// ArgumentNullException rather than as a NullReferenceException.
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			info.AddValue("ActualMeasurements", ActualMeasurements, typeof(SupportedMeasurements));
			info.AddValue("MethodName", MethodName);

			// The base call adds the message, inner exception and stack trace; without it only the
			// two custom fields would be stored.
			base.GetObjectData(info, context);
		}
	}
}
