/*
 * Exception that reports an incompatibility between measurements and a method. It records the
 * measurements actually supported and the method name. Both values are kept in readonly fields,
 * exposed through getters, and carried through serialization under the keys "ActualMeasurements"
 * and "MethodName".
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace NormeRex.Data.Import
{
    [Serializable()]
    public class MeasurementsIncompatibleException : Exception
    {
        /// <summary>
        /// Stays null when one of the first three constructors is used.
        /// </summary>
        private readonly String _methodName;
        /// <summary>
        /// Keeps its type's default value when one of the first three constructors is used.
        /// </summary>
        private readonly SupportedMeasurements _actualMeasurements;

        public MeasurementsIncompatibleException() : base() { }

        public MeasurementsIncompatibleException(String message) : base(message) { }

        public MeasurementsIncompatibleException(String message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Use this overload or the next one when the caller needs the measurement and method
        /// details; the shorter overloads leave them unset.
        /// </summary>
        public MeasurementsIncompatibleException(String message, SupportedMeasurements actualMeasurements, String methodName) : base(message)
        {
            this._actualMeasurements = actualMeasurements;
            this._methodName = methodName;
        }

        public MeasurementsIncompatibleException(String message, SupportedMeasurements actualMeasurements, String methodName, Exception innerException) : base(message, innerException)
        {
            this._actualMeasurements = actualMeasurements;
            this._methodName = methodName;
        }

        // This constructor is needed for serialization. 
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected MeasurementsIncompatibleException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The keys here must match those written in GetObjectData, or deserialization fails or
            // reads the wrong data.
            this._actualMeasurements = (SupportedMeasurements)info.GetValue("ActualMeasurements", typeof(SupportedMeasurements));
            this._methodName = info.GetString("MethodName");
        }

        public String MethodName
        {
            get { return _methodName; }
        }

        public SupportedMeasurements ActualMeasurements
        {
            get { return _actualMeasurements; }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Written with an explicit type so that the serialization constructor can read it back
            // with the same type.
            info.AddValue("ActualMeasurements", ActualMeasurements, typeof(SupportedMeasurements));
            info.AddValue("MethodName", MethodName);

            // The base call stores the message and inner exception alongside the two extra values.
            base.GetObjectData(info, context);
        }
    }
}
