/*
 * Input for the pre-exit event; it adds nothing to the ordinary script input.
 */
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    public class PreExitEventIn : OrdinaryScriptIn
    {
        public PreExitEventIn(EventParametersBase parameters) : base(parameters) { }
    }
}
