/*
 * Wraps a PreCalculateEventIn as the In data of the pre-calculate event; the generic type is the
 * interface, so scripts see IPreCalculateScriptIn.
 */
using NormeRex.PlugIns.Scripts;
using NormeRex.PlugIns.Scripts.Events;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    public class PreCalculateEventModel : EventBaseWithIn<IPreCalculateScriptIn>, IPreCalculate<IPreCalculateScriptIn>
    {
        public PreCalculateEventModel(EventParametersBase parameters) : base(parameters)
        {
            In = new PreCalculateEventIn(parameters);
        }
    }
}
