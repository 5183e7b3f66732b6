/*
 * Adds one report file path, stored as given without checks, to the shared event parameters.
 */
namespace NormeRex.Scripting.Events.EventModelParameters
{
    public class PreRenderEventParameters : EventParametersBase
    {
        private string _reportFilePath;

        public PreRenderEventParameters()
        {
        }

        public string ReportFilePath
        {
            get
            {
                return _reportFilePath;
            }
            set
            {
                _reportFilePath = value;
            }
        }
    }
}
