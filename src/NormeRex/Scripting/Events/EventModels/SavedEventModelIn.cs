/*
 * Input for the saved event, carrying the save file path from the save parameters; it matches
 * PreSaveEventIn but is a separate type.
 */
using NormeRex.PlugIns.Scripts;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    public class SavedEventModelIn : OrdinaryScriptIn, ISaveEventIn
    {
        private readonly string _saveFilePath;

        public SavedEventModelIn(SaveEventParameters parameters) : base(parameters)
        {
            _saveFilePath = parameters.SaveFilePath;
        }

        public string SaveFilePath { get { return _saveFilePath; } }
    }
}
