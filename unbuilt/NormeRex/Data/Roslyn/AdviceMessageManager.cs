/*
 * Forwards advice messages to a delegate given at construction, and derives from
 * MarshalByRefObject so callers in another application domain can call Show by reference.
 */
namespace NormeRex.Data.Roslyn
{
    using NormeRex.PlugIns;
    using System;

    public class AdviceMessageManager : MarshalByRefObject, IAdviceMessageManager
    {
        private readonly Action<string, SaamMessageType> _showAdviceMessageAction;

        public AdviceMessageManager(Action<string, SaamMessageType> showAdviceMessageAction)
        {
            // A null delegate is rejected here, so Show never needs to check it.
            _showAdviceMessageAction = showAdviceMessageAction ?? throw new ArgumentNullException(nameof(showAdviceMessageAction));
        }

        public void Show(string message, SaamMessageType messageType)
        {
            _showAdviceMessageAction(message, messageType);
        }
    }
}
