/*
 * Save event model that passes the save parameters to its base and also wraps them in a
 * SavedEventModelIn exposed as In.
 */
namespace NormeRex.Scripting.Events.EventModels
{
    using EventModelParameters;
    using NormeRex.PlugIns.Scripts.Events;

    public class SavedEventModel : EventBaseWithIn<SavedEventModelIn>, ISaved<SavedEventModelIn>
    {
        public SavedEventModel(SaveEventParameters parameters) : base(parameters)
        {
            In = new SavedEventModelIn(parameters);
        }
    }
}
