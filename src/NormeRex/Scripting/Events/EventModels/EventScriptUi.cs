/*
 * Adds custom button and group titles to the script UI, passing each title unchanged to the custom
 * group operations supplied at construction; a null operations object is rejected up front, so
 * both setters can rely on it.
 */
using System;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Scripts;

namespace NormeRex.Scripting.Events.EventModels
{
    public class EventScriptUi : ScriptUi, IEventScriptUi
    {
        private readonly ICustomGroupOperations _customGroupOperations;

        public EventScriptUi(IAdviceMessageManager adviceMessage, ICustomGroupOperations customGroupOperations) : base(adviceMessage)
        {
            _customGroupOperations = customGroupOperations ?? throw new ArgumentNullException(nameof(customGroupOperations));
        }

        public void SetCustomButtonTitle(string title)
        {
            _customGroupOperations.SetCustomButtonTitle(title);
        }

        public void SetCustomGroupTitle(string title)
        {
            _customGroupOperations.SetCustomGroupTitle(title);
        }
    }
}
