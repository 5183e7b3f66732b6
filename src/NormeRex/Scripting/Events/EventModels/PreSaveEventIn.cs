/*
 * Input for the pre-save event, adding the save file path taken from the save parameters to the
 * ordinary script input.
 */
using NormeRex.PlugIns.Scripts;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    public class PreSaveEventIn : OrdinaryScriptIn, ISaveEventIn
    {
        private readonly string _saveFilePath;

        public PreSaveEventIn(SaveEventParameters parameters) : base(parameters)
        {
            _saveFilePath = parameters.SaveFilePath;
        }

        public string SaveFilePath { get { return _saveFilePath; } }
    }
}
