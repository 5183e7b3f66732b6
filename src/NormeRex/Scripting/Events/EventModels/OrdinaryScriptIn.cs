/*
 * Event script input that adds a protocol, built from the parameters' content folder, to the
 * shared event input; several event inputs derive from it.
 */
using NormeRex.PlugIns.Scripts;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    public class OrdinaryScriptIn : EventInBase, IOrdinaryScriptIn
    {
        private readonly IProtocol _protocol;

        public OrdinaryScriptIn(EventParametersBase parameters) : base(parameters)
        {
            _protocol = new Protocol(parameters.ContentFolder);
        }

        public IProtocol Protocol { get { return _protocol; } }
    }
}
