/*
 * Gives custom-event scripts an Analysis object built from the calculate, custom group and
 * measurements operations in the parameters, next to the usual In data built from the same
 * parameters.
 */
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Scripts.Events;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    public class CustomEventModel : EventBaseWithIn<CustomEventIn>, ICustom<CustomEventIn>
    {
        private ICustomScriptOperations _customScriptOperations;
        public CustomEventModel(CustomEventParameters parameters) : base(parameters)
        {
            Analysis = new CustomScriptOperations(parameters.CalculateOperation, parameters.CustomGroupOperations,
                parameters.MeasurementsOperations);
            In = new CustomEventIn(parameters);
        }
        /// <summary>
        /// The setter lets the operations object built in the constructor be replaced.
        /// </summary>
        public ICustomScriptOperations Analysis { get { return _customScriptOperations; } set { _customScriptOperations = value; } }
    }
}
