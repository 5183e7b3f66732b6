namespace NormeRex.Security.Data.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines master log file switch frequency
    /// </summary>
    [DataContract]
    public enum LogFileInitFrequency
    {
        /// <summary>
        /// Day, Week and Month set when a new master log file is started.
        /// </summary>
        [EnumMember]
        Day,

        [EnumMember]
        Week,

        [EnumMember]
        Month
    }
}
