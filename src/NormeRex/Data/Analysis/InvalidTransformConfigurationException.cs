/*
 * Reports an invalid transform setup and carries the transform name, its number, and an optional
 * property name and help topic id. The constructors set the name and number, and the other two are
 * set later by callers. Serialization writes the name, the number and the help topic id under
 * fixed keys, and the protected constructor reads them back.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NormeRex.Data.Analysis
{
    [Serializable]
    public class InvalidTransformConfigurationException : Exception
    {
        /// <summary>
        /// Get-only, so only a constructor can assign it, including the serialization constructor.
        /// </summary>
        public string TransformName { get; }
        public int UTransformNumber { get; }
        public string PropertyName { get; set; }
        public string HelpTopicId { get; set; }

        /// <summary>
        /// Chains to the full constructor with a null inner exception.
        /// </summary>
        public InvalidTransformConfigurationException(string message, string transformName, int uTransformNumber) : this(message, null, transformName, uTransformNumber) { }
        public InvalidTransformConfigurationException(string message, Exception innerException, string transformName, int uTransformNumber) : base(message, innerException) 
        {
            TransformName = transformName;
            UTransformNumber = uTransformNumber;
        }

        #region Serialization

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        protected InvalidTransformConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            TransformName = info.GetString("TransformName");
            // GetInt32 throws if the key is missing, so the stored number must always have been
            // written by GetObjectData.
            UTransformNumber = info.GetInt32("UTransformNumber");
            HelpTopicId = info.GetString("HelpTopicId");
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException("info");
            info.AddValue("TransformName", TransformName, typeof(String));
            // Stored as Int32 so that GetInt32 can read it back.
            info.AddValue("UTransformNumber", UTransformNumber, typeof(Int32));
            info.AddValue("HelpTopicId", HelpTopicId, typeof(String));
            base.GetObjectData(info, context);
        }

        #endregion

    }
}
