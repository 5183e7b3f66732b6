/*
 * Satisfies ISaamProvider for the scripting container with members that do nothing, so host
 * binding, message display and removal calls from scripts have no visible effect.
 */
using NormeRex.PlugIns.Saam;
using System;

namespace NormeRex.ImportMethods.Event
{
    internal class SaamProviderMock : ISaamProvider
    {
        public void BindHost(ISaamHostControl saamHostControl)
        {
        }

        public void UnBindHost(ISaamHostControl saamHostControl = null)
        {
        }

        public void Display(NotificationKind kind, SaamMessageType type, bool canClose, bool canSuppress, string message, params LinkAction[] linkActions)
        {
        }

        public void Display(Guid id, SaamMessageType type, bool canClose, bool canSuppress, string message, params LinkAction[] linkActions)
        {
        }

        public void Remove(NotificationKind notificationKind)
        {
        }

        public void Remove(Guid id)
        {
        }

        public void RemoveGroup(string groupName)
        {
        }
    }
}
