using NormeRex.PlugIns.Scripts.Events;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    /// <summary>
    /// This event fires once the analysis has completed, and is the primary event to be used for a majority of new scripts.
    /// </summary>
    public class CalculatedEventModel : EventBaseWithIn<CalculatedEventIn>, ICalculated<CalculatedEventIn>
    {
        /// <summary>
        /// The calculated event uses the ordinary event parameters for its input.
        /// </summary>
        public CalculatedEventModel(EventParametersBase parameters) : base(parameters)
        {
            In = new CalculatedEventIn(parameters);
        }
    }
}
