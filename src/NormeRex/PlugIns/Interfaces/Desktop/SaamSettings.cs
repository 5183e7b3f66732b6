/*
 * Describes one SAAM message as handed to ISaamHostControl.EnqueueAddSaam: its Id, severity, text,
 * whether it can be closed or stopped from showing, and its link callbacks.
 */
using System;

namespace NormeRex.PlugIns.Interfaces.Desktop
{
    public class SaamSettings
    {
        public SaamSettings(Guid id, SaamMessageType type, bool canClose, bool canStopShowing, string message,
            string commandName = null, params Action<string>[] linkActions)
        {
            Id = id;
            Type = type;
            CanClose = canClose;
            CanStopShowing = canStopShowing;
            Message = message;
            // When no link actions are passed, params supplies an empty array rather than null.
            LinkActions = linkActions;
            CommandName = commandName;
        }

        public Guid Id { get; private set; }
        public SaamMessageType Type { get; private set; }
        public bool CanClose { get; private set; }
        public bool CanStopShowing { get; private set; }
        public string Message { get; private set; }
        public Action<string>[] LinkActions { get; private set; }
        /// <summary>
        /// Unlike the other properties, CommandName can still be changed after construction.
        /// </summary>
        public string CommandName { get; set; }
    }
}
