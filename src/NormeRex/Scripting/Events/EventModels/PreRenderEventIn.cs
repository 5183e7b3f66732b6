/*
 * Input for the pre-render event, built from pre-render parameters but adding nothing to ordinary
 * input.
 */
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    public class PreRenderEventIn : OrdinaryScriptIn
    {
        public PreRenderEventIn(PreRenderEventParameters parameters) : base(parameters) { }
    }
}
