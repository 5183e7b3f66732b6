/*
 * Adds one save file path to the shared event parameters; SavedEventModel takes this type as its
 * input.
 */
namespace NormeRex.Scripting.Events.EventModelParameters
{
    public class SaveEventParameters : EventParametersBase
    {
        private string _saveFilePath;

        public SaveEventParameters()
        {
        }

        public string SaveFilePath
        {
            get
            {
                return _saveFilePath;
            }
            set
            {
                _saveFilePath = value;
            }
        }
    }
}
