/*
 * Carries an event type and a destination type as event data; both are set once in the constructor
 * and exposed read-only.
 */
using System;
using NormeRex.Data.Roslyn;

namespace NormeRex.Scripting.Ui.ViewModels
{
    public class EventEditedEventArgs : EventArgs
    {
        private readonly EventType _eventType;
        private readonly EventDestinationType _eventDestinationType;

        public EventEditedEventArgs(EventType eventType, EventDestinationType eventDestinationType)
        {
            _eventType = eventType;
            _eventDestinationType = eventDestinationType;
        }

        public EventType EventType => _eventType;

        public EventDestinationType EventDestinationType => _eventDestinationType;
    }
}
