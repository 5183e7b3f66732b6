/*
 * Forwards advice messages to a delegate supplied at construction. Because it derives from
 * MarshalByRefObject, a script in another application domain calls Show through a proxy, and the
 * delegate runs here.
 */
using System;
using NormeRex.PlugIns.Saam;

namespace NormeRex.PlugIns.Scripts
{
    public class AdviceMessageManager : MarshalByRefObject, IAdviceMessageManager
    {
        private readonly Action<string, Saam.SaamMessageType> _showAdviceMessageAction;

        public AdviceMessageManager(Action<string, Saam.SaamMessageType> showAdviceMessageAction) {
            // A null delegate is rejected here, so Show never has to check for one.
            _showAdviceMessageAction = showAdviceMessageAction ?? throw new ArgumentNullException(nameof(showAdviceMessageAction));
        }

        public void Show(string message, Saam.SaamMessageType messageType) {
            _showAdviceMessageAction(message, messageType);
        }
    }
}
