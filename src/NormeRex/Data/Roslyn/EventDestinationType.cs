using System.ComponentModel;

namespace NormeRex.Data.Roslyn
{
    /// <summary>
    /// Indicates whether a plugin settings should be shared between all matching assay names or not.
    /// </summary>
    public enum EventDestinationType
    {
        /// <summary>
        /// Settings are saved per assay name
        /// </summary>
        [Description("This Assay")]
        Local,

        /// <summary>
        /// Settings are shared between assays of the same type
        /// </summary>
        [Description("All Assays")]
        Global,

        /// <summary>
        /// No event scripts are run
        /// </summary>
        NoEvent
    }
}
