/*
 * Holds the advice message manager exposed to scripts. It derives from MarshalByRefObject so
 * scripts reach it by reference, and the manager is stored without a null check.
 */
using System;

namespace NormeRex.PlugIns.Scripts
{
    public class ScriptUi : MarshalByRefObject, IScriptUi
    {
        private readonly IAdviceMessageManager _adviceMessageManager;
        public ScriptUi(IAdviceMessageManager adviceMessage) {
            _adviceMessageManager = adviceMessage;
        }

        public IAdviceMessageManager AdviceMessage => _adviceMessageManager;
    }
}
