using NormeRex.PlugIns.Scripts.Events;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    /// <summary>
    /// This event fires right before the user exits the application.
    /// </summary>
    public class PreExitEventModel : EventBaseWithIn<PreExitEventIn>, IPreExit<PreExitEventIn>
    {
        /// <summary>
        /// The pre-exit event uses the ordinary event parameters for its input.
        /// </summary>
        public PreExitEventModel(EventParametersBase parameters) : base(parameters)
        {
            In = new PreExitEventIn(parameters);
        }
    }
}
