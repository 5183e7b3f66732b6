using NormeRex.PlugIns.Scripts.Events;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    /// <summary>
    /// This event fires from the Saved Analyses grid, so there is no detailed result to compare.
    /// </summary>
    public class LoadedEventModel : EventBaseWithIn<LoadedEventIn>, ILoaded<LoadedEventIn>
    {
        /// <summary>
        /// Has no detailed result, because it fires from the saved analyses grid.
        /// </summary>
        public LoadedEventModel(EventParametersBase parameters) : base(parameters)
        {
            In = new LoadedEventIn(parameters);
        }
    }
}
