/*
 * Input for the loaded event, adding nothing to the ordinary script input.
 */
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    public class LoadedEventIn : OrdinaryScriptIn
    {
        public LoadedEventIn(EventParametersBase parameters) : base(parameters) { }
    }
}
