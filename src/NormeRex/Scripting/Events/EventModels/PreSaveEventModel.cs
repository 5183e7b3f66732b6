using NormeRex.PlugIns.Scripts.Events;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    /// <summary>
    /// This event fires several times during the save process of analysis results and uses the same information
    /// as the CalculatedEvent.  The event fires prior to population of the master database and prior to the XML being 
    /// saved as a physical file or in the physical database.
    /// </summary>
    public class PreSaveEventModel : EventBaseWithIn<PreSaveEventIn>, IPreSave<PreSaveEventIn>
    {
        /// <summary>
        /// The same input type as the calculated event, plus the path of the file being saved.
        /// </summary>
        public PreSaveEventModel(SaveEventParameters parameters) : base(parameters)
        {
            In = new PreSaveEventIn(parameters);
        }
    }
}
